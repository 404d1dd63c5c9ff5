<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.RunDeviceExternalCommand" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<html>
<head><title>Device Command</title><script src="js/AdsWeb.js"></script></head>
<body>
	<ads:Header id="Header1" runat="server" PageName="Device Command" />
	<div id="messages"></div>
	<% DoIt(); %>
</body>
</html>
