<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.SelectDeviceDialog" %>
<%@ Register TagPrefix="ads" TagName="HeaderDialog" Src="Controls/HeaderDialog.ascx" %>
<%@ Register TagPrefix="ads" TagName="DevicesList" Src="Controls/DevicesListControl.ascx" %>
<html>
<head><title><%= HttpUtility.HtmlEncode(Title) %></title><link rel="stylesheet" href="css/AdsWeb.css"><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:HeaderDialog id="Header1" runat="server" />
		<table>
			<tr><td>Name</td><td><asp:TextBox id="txtName" runat="server" /></td>
				<td>Description</td><td><asp:TextBox id="txtDescription" runat="server" /></td>
				<td>Admin IP</td><td><asp:TextBox id="txtAdminIPAddr" runat="server" /></td>
				<td><asp:ImageButton id="btnFind" runat="server" ImageUrl="images/green_tick.gif" AlternateText="Find" /></td></tr>
		</table>
		<ads:DevicesList id="Devices" runat="server" />
		<asp:ImageButton id="btnOk" runat="server" ImageUrl="images/green_tick.gif" AlternateText="OK" />
	</form>
</body>
</html>
