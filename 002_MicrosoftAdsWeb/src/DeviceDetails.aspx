<%@ Page language="c#" AutoEventWireup="false" ClientTarget="uplevel" Inherits="Microsoft.AdsWeb.DeviceDetails" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<%@ Register TagPrefix="ads" TagName="Variables" Src="Controls/VariablesControl.ascx" %>
<%@ Register TagPrefix="ads" TagName="PopupList" Src="Controls/PopupList.ascx" %>
<html>
<head><title>Device</title><script src="js/AdsWeb.js"></script>
<script>
function setJobTemplate(name) {
	document.getElementById("txtJobTemplate").value = (name == "<none>" || name == "&lt;none&gt;") ? "" : name;
	PopupList_Show("PopupList1", false);
}
</script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" />
		<table>
			<tr><td>Name</td><td><asp:TextBox id="txtName" runat="server" />
				<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="A name is required." ForeColor="Red" /></td></tr>
			<tr><td>Description</td><td><asp:TextBox id="txtDescription" runat="server" Columns="50" /></td></tr>
			<tr><td>Job template</td><td><asp:TextBox id="txtJobTemplate" runat="server" />
				<a href="javascript:PopupList_Show('PopupList1', true)">Choose...</a>
				<ads:PopupList id="PopupList1" runat="server" Title="Job Templates" Style="width:300px" /></td></tr>
			<tr><td>Admin IP address</td><td><asp:TextBox id="txtAdminIPAddr" runat="server" /></td></tr>
			<tr><td>Admin MAC address</td><td><asp:TextBox id="txtAdminMAC" runat="server" /></td></tr>
			<% if (Device != null) { %>
			<tr><td>State</td><td><%= Device.StateDescription %></td></tr>
			<tr><td>Managed</td><td><%= Device.Control %></td></tr>
			<tr><td>Last discovery</td><td><%= Device.LastDiscoveryTime.Ticks == 0 ? "" : Device.LastDiscoveryTime.ToString() %></td></tr>
			<% } %>
		</table>
		<%-- Mono's WebForm.js posts back even when client validation fails: the click is stopped here. --%>
		<asp:ImageButton id="btnSave" runat="server" ImageUrl="images/green_tick.gif" AlternateText="Save" OnClientClick="if (!Page_ClientValidate(&#39;&#39;)) return false;" />
		<asp:CustomValidator id="CustomValidator1" runat="server" Display="Dynamic" EnableClientScript="False" ForeColor="Red" />
		<asp:Panel id="pnlVariables" runat="server">
			<h3>User variables</h3>
			<ads:Variables id="VariablesControl1" runat="server" />
		</asp:Panel>
	</form>
</body>
</html>
