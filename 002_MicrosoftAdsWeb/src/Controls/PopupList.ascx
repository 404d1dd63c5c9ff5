<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.PopupList" %>
<div id="<%= ClientID %>" style="display:none;position:absolute;background:white;border:1px solid #808080;<%= Style %>">
	<div style="font-weight:bold"><%= HttpUtility.HtmlEncode(Title) %>
		<a href="javascript:PopupList_Show('<%= ClientID %>', false)"><img src="images/button_close.gif" alt="Close" border="0"></a></div>
	<iframe src="<%= FrameSrc %>" width="100%" height="200" frameborder="0"></iframe>
</div>
