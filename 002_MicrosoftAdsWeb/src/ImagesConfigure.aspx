<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.ImagesConfigure" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<html>
<head><title>Images</title><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" PageName="Images" />
		<asp:DataGrid id="ImageGrid" runat="server" AutoGenerateColumns="False" CellPadding="2" BackColor="#e5e5ec">
			<HeaderStyle Font-Bold="True" BackColor="#c0c0d0" />
			<Columns>
				<asp:ButtonColumn CommandName="Delete" Text="Delete" />
				<asp:BoundColumn DataField="Name" HeaderText="Name" />
				<asp:BoundColumn DataField="Description" HeaderText="Description" />
			</Columns>
		</asp:DataGrid>
	</form>
</body>
</html>
