<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.CollapsableSection" %>
<div id="<%= ClientID %>" class="section_title" style="cursor:pointer;font-weight:bold;border-bottom:1px solid #808080" onclick="Section_Toggle('<%= Target %>');"><%= HttpUtility.HtmlEncode(Title) %></div>
