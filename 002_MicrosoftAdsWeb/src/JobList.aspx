<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.JobList" %>
<%@ Register TagPrefix="ads" TagName="JobListControl" Src="Controls/JobListControl.ascx" %>
<%@ Register TagPrefix="ads" TagName="DateRange" Src="Controls/DateRangeControl.ascx" %>
<html>
<head>
	<title>Job History</title>
	<script src="js/AdsWeb.js"></script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<h2>Job History</h2>
		<table>
			<tr><td>Description</td><td><asp:TextBox id="txtDescription" runat="server" /></td>
				<td>Target</td><td><asp:TextBox id="txtTarget" runat="server" /></td></tr>
			<tr><td>Command</td><td><asp:TextBox id="txtCommand" runat="server" /></td>
				<td>State</td><td><asp:DropDownList id="lstState" runat="server">
					<asp:ListItem>Any</asp:ListItem><asp:ListItem>Any errors</asp:ListItem>
					<asp:ListItem>Created</asp:ListItem><asp:ListItem>Ready</asp:ListItem><asp:ListItem>Running</asp:ListItem>
					<asp:ListItem>Complete</asp:ListItem><asp:ListItem>CompleteError</asp:ListItem><asp:ListItem>Error</asp:ListItem>
					<asp:ListItem>Cancelled</asp:ListItem><asp:ListItem>Stopped</asp:ListItem><asp:ListItem>NotStarted</asp:ListItem>
					<asp:ListItem>TimeOut</asp:ListItem></asp:DropDownList></td></tr>
			<tr><td>Started</td><td colspan="3"><ads:DateRange id="DateRange1" runat="server" /></td></tr>
			<tr><td></td><td colspan="3"><asp:CheckBox id="chkToplevelOnly" runat="server" Text="Top-level jobs only" AutoPostBack="True" /></td></tr>
		</table>
		<asp:ImageButton id="btnFind" runat="server" ImageUrl="images/green_tick.gif" AlternateText="Find" />
		<asp:ImageButton id="btnDelete" runat="server" ImageUrl="images/red_cross.gif" AlternateText="Delete" />
		<asp:CustomValidator id="CustomValidator1" runat="server" Display="Dynamic" EnableClientScript="False" ForeColor="Red" />
		<ads:JobListControl id="JobListControl" runat="server" />
	</form>
</body>
</html>
