<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controller" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<%@ Register TagPrefix="ads" TagName="Variables" Src="Controls/VariablesControl.ascx" %>
<html>
<head><title>Controller Properties</title><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" />
		<h3>User variables</h3>
		<ads:Variables id="UserVariables" runat="server" />
		<h3>System variables</h3>
		<ads:Variables id="SystemVariables" runat="server" ReadOnly="True" />
	</form>
</body>
</html>
