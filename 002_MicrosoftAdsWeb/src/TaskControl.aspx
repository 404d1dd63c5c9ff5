<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.TaskControl" %>
<html>
<head><title>Device Control</title><script src="js/AdsWeb.js"></script></head>
<body>
	<h3>Device Control</h3>
	<div id="messages"></div>
	<% DoIt(); %>
</body>
</html>
