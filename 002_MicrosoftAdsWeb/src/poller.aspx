<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Poller" %>
<html>
<head>
	<meta http-equiv="refresh" content="<%= RefreshTime %>">
</head>
<body>
	<form id="Form1" method="post" runat="server"></form>
</body>
</html>
