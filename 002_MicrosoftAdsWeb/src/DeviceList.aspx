<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.DeviceList" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<%@ Register TagPrefix="ads" TagName="DevicesList" Src="Controls/DevicesListControl.ascx" %>
<html>
<head><title>Devices</title><link rel="stylesheet" href="css/AdsWeb.css"><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" PageName="Devices" PageDescription="Click a device to select it; right-click for its commands." />
		<ads:DevicesList id="Devices" runat="server" />
	</form>
</body>
</html>
