<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.ACLControl" %>
<asp:DataGrid id="SecurityGrid" runat="server" AutoGenerateColumns="False" CellPadding="2" BackColor="#e5e5ec">
	<HeaderStyle Font-Bold="True" BackColor="#c0c0d0" />
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate>&nbsp;<asp:LinkButton id="btnDelete" runat="server" CommandName="delete" CausesValidation="False" Text="Delete" /></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="User or group">
			<ItemTemplate><%# HttpUtility.HtmlEncode(DataBinder.Eval(Container.DataItem, "Sid").ToString()) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Read">
			<ItemTemplate><asp:CheckBox id="chkRead" runat="server" OnCheckedChanged="onchkReadChanged" /></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Read &amp; Execute">
			<ItemTemplate><asp:CheckBox id="chkReadExecute" runat="server" OnCheckedChanged="onchkReadExecuteChanged" /></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Full Control">
			<ItemTemplate><asp:CheckBox id="chkFullControl" runat="server" OnCheckedChanged="onchkFullControlChanged" /></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>
<asp:Panel id="editControls" runat="server">
	User or group <asp:TextBox id="txtName" runat="server" />
	<asp:Button id="btnAddVariable" runat="server" Text="Add" CausesValidation="False" />
	<asp:CustomValidator id="CustomValidator1" runat="server" Display="Dynamic" EnableClientScript="False" ForeColor="Red" />
</asp:Panel>
