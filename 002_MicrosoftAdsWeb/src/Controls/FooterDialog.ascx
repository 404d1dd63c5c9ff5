<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.FooterDialog" %>
<hr size="1">
