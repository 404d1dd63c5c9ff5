<%@ Page language="c#" AutoEventWireup="false" ClientTarget="uplevel" Inherits="Microsoft.AdsWeb.SetDetails" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<html>
<head><title>Set</title><script src="js/AdsWeb.js"></script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" PageName="Set" />
		<table>
			<tr><td>Name</td><td><asp:TextBox id="txtName" runat="server" />
				<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="A name is required." ForeColor="Red" /></td></tr>
			<tr><td>Description</td><td><asp:TextBox id="txtDescription" runat="server" Columns="50" /></td></tr>
		</table>
		<%-- Mono's WebForm.js posts back even when client validation fails: the click is stopped here. --%>
		<asp:ImageButton id="btnSave" runat="server" ImageUrl="images/green_tick.gif" AlternateText="Save" OnClientClick="if (!Page_ClientValidate(&#39;&#39;)) return false;" />
		<asp:LinkButton id="btnShowDevices" runat="server" Visible="False" CausesValidation="False">Show Devices</asp:LinkButton>
		<asp:LinkButton id="btnDelete" runat="server" Visible="False" CausesValidation="False">Delete</asp:LinkButton>
	</form>
</body>
</html>
