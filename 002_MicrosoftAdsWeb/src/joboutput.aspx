<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.JobOutput" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="IEWebControls" %>
<html>
<head><title>Job Output</title></head>
<body>
	<form id="Form1" method="post" runat="server">
		<iewc:TabStrip id="TabStrip1" runat="server" TargetID="MultiPage1">
			<iewc:Tab runat="server" Text="Output" /><iewc:Tab runat="server" Text="Errors" />
		</iewc:TabStrip>
		<iewc:MultiPage id="MultiPage1" runat="server">
			<iewc:PageView runat="server"><pre id="stdout"><%= HttpUtility.HtmlEncode(GetStdOut()) %></pre></iewc:PageView>
			<iewc:PageView runat="server"><pre id="stderr"><%= HttpUtility.HtmlEncode(GetError()) %></pre></iewc:PageView>
		</iewc:MultiPage>
	</form>
</body>
</html>
