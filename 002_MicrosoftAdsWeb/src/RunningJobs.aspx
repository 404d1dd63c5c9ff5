<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.RunningJobs" %>
<html>
<head>
	<title>Running Jobs</title>
	<script src="js/AdsWeb.js"></script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<input type="hidden" name="expand" value="<%= HttpUtility.HtmlAttributeEncode(Expand) %>">
		<asp:Table id="tblRunningJobs" runat="server" Width="100%" CellSpacing="0" CellPadding="2"></asp:Table>
	</form>
</body>
</html>
