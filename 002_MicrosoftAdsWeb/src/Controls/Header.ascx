<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.Header" %>
<table width="100%" cellspacing="0" cellpadding="4" class="page_header" <%= GetPageHeight() %>>
	<tr>
		<td style="<%= LogoStyle %>"></td>
		<td><h2 style="margin:0"><%= HttpUtility.HtmlEncode(PageName) %></h2><%= HttpUtility.HtmlEncode(PageDescription) %></td>
	</tr>
</table>
