<%@ Page language="c#" AutoEventWireup="false" ClientTarget="uplevel" Inherits="Microsoft.AdsWeb.JobTemplateDetails" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<%@ Register TagPrefix="ads" TagName="ACL" Src="Controls/ACLControl.ascx" %>
<%@ Register TagPrefix="ads" TagName="PopupList" Src="Controls/PopupList.ascx" %>
<html>
<head><title>Job Template</title><script src="js/AdsWeb.js"></script>
<script>
function setSetName(name) {
	document.getElementById("txtSetName").value = name;
	PopupList_Show("PopupList1", false);
}
</script></head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" PageName="Job Template" />
		<table>
			<tr><td>Name</td><td><asp:TextBox id="txtName" runat="server" />
				<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="A name is required." ForeColor="Red" /></td></tr>
			<tr><td>Description</td><td><asp:TextBox id="txtDescription" runat="server" Columns="50" /></td></tr>
			<tr><td>Command</td><td><asp:TextBox id="txtcmdScript" runat="server" Columns="50" /></td></tr>
			<tr><td>Parameters</td><td><asp:TextBox id="txtcmdParameters" runat="server" Columns="50" /></td></tr>
			<tr><td></td><td><asp:CheckBox id="chkcmdWillReboot" runat="server" Text="The job reboots the device" />
				<asp:CheckBox id="chkcmdSendToDevice" runat="server" Text="Send to the device first" /></td></tr>
			<tr><td>Target</td><td>
				<asp:RadioButton id="rdNone" runat="server" GroupName="target" Text="None" /><br>
				<asp:RadioButton id="rdDevice" runat="server" GroupName="target" Text="Device" /> <asp:TextBox id="txtDeviceName" runat="server" /><br>
				<asp:RadioButton id="rdSet" runat="server" GroupName="target" Text="Set" /> <asp:TextBox id="txtSetName" runat="server" />
				<a href="javascript:PopupList_Show('PopupList1', true)">Choose...</a>
				<ads:PopupList id="PopupList1" runat="server" Title="Sets" Style="width:300px" FrameSrc="SetList.aspx?onselect=window.parent.setSetName(%27%25NAME%25%27)%3B" /></td></tr>
		</table>
		<%-- Mono's WebForm.js posts back even when client validation fails: the click is stopped here. --%>
		<asp:ImageButton id="btnSave" runat="server" ImageUrl="images/green_tick.gif" AlternateText="Save" OnClientClick="if (!Page_ClientValidate(&#39;&#39;)) return false;" />
		<asp:LinkButton id="btnDelete" runat="server" Visible="False" CausesValidation="False">Delete</asp:LinkButton>
		<asp:CustomValidator id="CustomValidator1" runat="server" Display="Dynamic" EnableClientScript="False" ForeColor="Red" />
		<asp:Panel id="pnlSecurity" runat="server">
			<h3>Security</h3>
			<ads:ACL id="ACLControl1" runat="server" />
			<asp:ImageButton id="btnUpdate" runat="server" ImageUrl="images/green_tick.gif" AlternateText="Update" CausesValidation="False" />
		</asp:Panel>
	</form>
</body>
</html>
