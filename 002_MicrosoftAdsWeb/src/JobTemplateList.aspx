<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.JobTemplateList" %>
<html>
<head><title>Job Templates</title></head>
<body style="margin:2px">
	<form id="Form1" method="post" runat="server">
		<asp:Panel id="div1" runat="server" style="overflow:auto">
			<asp:DataGrid id="Grid" runat="server" AutoGenerateColumns="False" Width="100%" ShowHeader="False" BackColor="#e5e5ec" style="cursor:pointer">
				<Columns>
					<asp:TemplateColumn><ItemTemplate>&nbsp;<asp:Label id="lblName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' /></ItemTemplate></asp:TemplateColumn>
					<asp:BoundColumn DataField="Description" />
				</Columns>
			</asp:DataGrid>
		</asp:Panel>
	</form>
</body>
</html>
