<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.Footer" %>
<hr size="1">
