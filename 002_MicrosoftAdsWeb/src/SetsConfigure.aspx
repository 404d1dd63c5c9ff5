<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.SetsConfigure" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<html>
<head><title>Sets</title><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" PageName="Sets" />
		<asp:DataGrid id="SetGrid" runat="server" AutoGenerateColumns="False" CellPadding="2" BackColor="#e5e5ec">
			<HeaderStyle Font-Bold="True" BackColor="#c0c0d0" />
			<Columns>
				<asp:ButtonColumn CommandName="Delete" Text="Delete" />
				<asp:TemplateColumn HeaderText="Name">
					<ItemTemplate><a href="SetDetails.aspx?set=<%# HttpUtility.UrlEncode((string)DataBinder.Eval(Container.DataItem, "Name")) %>"><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Name")) %></a></ItemTemplate>
				</asp:TemplateColumn>
				<asp:BoundColumn DataField="Description" HeaderText="Description" />
			</Columns>
		</asp:DataGrid>
	</form>
</body>
</html>
