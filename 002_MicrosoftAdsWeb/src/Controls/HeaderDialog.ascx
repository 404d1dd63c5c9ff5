<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.HeaderDialog" %>
<table width="100%" cellspacing="0" cellpadding="4" class="dialog_header">
	<tr>
		<td style="<%= LogoStyle %>"></td>
		<td><h3 style="margin:0"><%= HttpUtility.HtmlEncode(PageName) %></h3><%= HttpUtility.HtmlEncode(PageDescription) %></td>
	</tr>
</table>
