<%@ Page language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="ads" TagName="Menu" Src="Controls/MenuControl.ascx" %>
<html>
<head>
	<title>ADS Web</title>
	<link rel="stylesheet" href="css/AdsWeb.css">
	<script src="js/AdsWeb.js"></script>
</head>
<body style="margin:0">
	<table width="100%" height="100%" cellspacing="0" cellpadding="0">
		<tr>
			<td valign="top" width="130" style="background-color:#E0E0E4"><ads:Menu id="Menu1" runat="server" /></td>
			<td valign="top"><iframe name="main_frame" id="main_frame" width="100%" height="100%" frameborder="0" style="min-height:600px"
				src="<%= HttpUtility.HtmlAttributeEncode(Request["frame"] == null ? "HomePage.aspx" : Request["frame"]) %>"></iframe></td>
		</tr>
	</table>
</body>
</html>
