<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.StartJobWizard" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="IEWebControls" %>
<html>
<head><title>Start Job</title><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<h2>Start Job</h2>
		<asp:Table id="tblTargets" runat="server" CellPadding="2"></asp:Table>
		<iewc:TabStrip id="TabStrip1" runat="server" TargetID="MultiPage1">
			<iewc:Tab runat="server" Text="Template" /><iewc:Tab runat="server" Text="Command" />
			<iewc:Tab runat="server" Text="Sequence" /><iewc:Tab runat="server" Text="Internal" />
		</iewc:TabStrip>
		<iewc:MultiPage id="MultiPage1" runat="server">
			<iewc:PageView runat="server">
				<asp:DataGrid id="Grid" runat="server" AutoGenerateColumns="False" Width="100%" CellPadding="2" BackColor="#e5e5ec" style="cursor:pointer">
					<HeaderStyle Font-Bold="True" BackColor="#c0c0d0" />
					<Columns>
						<asp:TemplateColumn HeaderText="Template"><ItemTemplate><asp:CheckBox id="chkBox" runat="server" />&nbsp;<asp:Label id="lblName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' /></ItemTemplate></asp:TemplateColumn>
						<asp:BoundColumn DataField="Description" HeaderText="Description" />
						<asp:BoundColumn DataField="Command" HeaderText="Command" />
					</Columns>
				</asp:DataGrid>
			</iewc:PageView>
			<iewc:PageView runat="server">
				<table>
					<tr><td>Description</td><td><asp:TextBox id="txtcmdDescription" runat="server" Columns="50" /></td></tr>
					<tr><td>Script</td><td><asp:TextBox id="txtcmdScript" runat="server" Columns="50" /></td></tr>
					<tr><td>Parameters</td><td><asp:TextBox id="txtcmdParameters" runat="server" Columns="50" /></td></tr>
				</table>
			</iewc:PageView>
			<iewc:PageView runat="server">
				<table>
					<tr><td>Description</td><td><asp:TextBox id="txtseqDescription" runat="server" Columns="50" /></td></tr>
					<tr><td>Sequence file</td><td><asp:TextBox id="txtseqFileName" runat="server" Columns="50" /></td></tr>
					<tr><td>Arguments</td><td><asp:TextBox id="txtseqArguments" runat="server" Columns="50" /></td></tr>
					<tr><td></td><td><asp:CheckBox id="chkcmdSendToDevice" runat="server" Text="Send to the device first" />
						<asp:CheckBox id="chkcmdWillReboot" runat="server" Text="The job reboots the device" /></td></tr>
				</table>
			</iewc:PageView>
			<iewc:PageView runat="server">
				<table>
					<tr><td>Description</td><td><asp:TextBox id="txtinternalDescription" runat="server" Columns="50" /></td></tr>
					<tr><td>Command</td><td><asp:DropDownList id="lstinternal" runat="server">
						<asp:ListItem Value="reboot">Reboot</asp:ListItem>
						<asp:ListItem Value="shutdown">Shut down</asp:ListItem>
					</asp:DropDownList></td></tr>
					<tr><td>Arguments</td><td><asp:TextBox id="txtinternalArguments" runat="server" Columns="50" /></td></tr>
				</table>
			</iewc:PageView>
		</iewc:MultiPage>
		<asp:ImageButton id="btnExecute" runat="server" ImageUrl="images/green_tick.gif" AlternateText="Execute" />
		<asp:CustomValidator id="CustomValidator1" runat="server" Display="Dynamic" EnableClientScript="False" ForeColor="Red" />
	</form>
</body>
</html>
