<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.SetDeviceList" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<%@ Register TagPrefix="ads" TagName="DevicesList" Src="Controls/DevicesListControl.ascx" %>
<html>
<head><title>Set Devices</title><link rel="stylesheet" href="css/AdsWeb.css"><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" />
		<input type="hidden" name="addDevices" id="addDevices" value="">
		<asp:Button id="btnAddDevices" runat="server" style="display:none" />
		<a href="javascript:openDialog('SelectDeviceDialog.aspx?title=' + encodeURIComponent('Add Devices to <%= HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Set.Name)) %>') + '&amp;action=' + encodeURIComponent('window.opener.addDevicesToSet(\'_DEVICES_\')'))">Add Devices</a>
		<a href="StartJobWizard.aspx?sets=<%= HttpUtility.UrlEncode(Set.Name) %>">Run Job</a>
		<asp:LinkButton id="btnRemoveDevice" runat="server">Remove</asp:LinkButton>
		<asp:LinkButton id="btnDeleteDevice" runat="server">Delete</asp:LinkButton>
		<asp:CustomValidator id="CustomValidator1" runat="server" Display="Dynamic" EnableClientScript="False" ForeColor="Red" />
		<ads:DevicesList id="Devices" runat="server" />
	</form>
</body>
</html>
