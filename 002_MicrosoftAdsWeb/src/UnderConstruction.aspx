<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.UnderConstruction" %>
<html>
<head><title>Under Construction</title><link rel="stylesheet" href="css/AdsWeb.css"></head>
<body>
	<form id="Form1" method="post" runat="server">
		<p>This page is under construction.</p>
	</form>
</body>
</html>
