<%@ Page language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.JobDetail" %>
<%@ Register TagPrefix="ads" TagName="Header" Src="Controls/Header.ascx" %>
<%@ Register TagPrefix="ads" TagName="JobListControl" Src="Controls/JobListControl.ascx" %>
<%@ Register TagPrefix="iewc" Namespace="Microsoft.Web.UI.WebControls" Assembly="IEWebControls" %>
<html>
<head>
	<title>Job Detail</title>
	<script src="js/AdsWeb.js"></script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<ads:Header id="Header1" runat="server" PageName="Job Detail" />
		<% ShowParents(); %>
		<table>
			<tr><td>Description</td><td><%= HttpUtility.HtmlEncode(Job.Description) %></td></tr>
			<tr><td>Command</td><td><%= HttpUtility.HtmlEncode(Job.Command + " " + Job.CommandParameters) %></td></tr>
			<tr><td>Target</td><td><%= HttpUtility.HtmlEncode(Job.TargetName) %> (<%= Job.TargetType %>)</td></tr>
			<tr><td>Owner</td><td><%= HttpUtility.HtmlEncode(Job.Owner) %></td></tr>
			<tr><td>State</td><td id="jobState"><%= Job.State %></td></tr>
			<tr><td>Start</td><td><%= StartTime %></td></tr>
			<tr><td>End</td><td><%= EndTime %></td></tr>
			<tr><td>Total time</td><td><%= TotalTime %></td></tr>
		</table>
		<asp:ImageButton id="btnStop" runat="server" Visible="False" ImageUrl="images/red_cross.gif" AlternateText="Stop" />
		<asp:ImageButton id="btnDelete" runat="server" ImageUrl="images/red_cross.gif" AlternateText="Delete" OnClientClick="onConfirmDelete();" />
		<asp:Panel id="pblOutput" runat="server">
			<iewc:TabStrip id="TabStrip1" runat="server" TargetID="MultiPage1">
				<iewc:Tab runat="server" Text="Output" /><iewc:Tab runat="server" Text="Errors" />
			</iewc:TabStrip>
			<iewc:MultiPage id="MultiPage1" runat="server">
				<iewc:PageView runat="server"><pre id="stdout"><%= HttpUtility.HtmlEncode(GetStdOut()) %></pre></iewc:PageView>
				<iewc:PageView runat="server"><pre id="stderr"><%= HttpUtility.HtmlEncode(GetError()) %></pre></iewc:PageView>
			</iewc:MultiPage>
		</asp:Panel>
		<asp:Panel id="pnlTaskDetails" runat="server">
			<h3>Child jobs</h3>
			<asp:RadioButton id="rdOneLevel" runat="server" GroupName="level" Text="One level" AutoPostBack="True" />
			<asp:RadioButton id="rdAllChildren" runat="server" GroupName="level" Text="All" AutoPostBack="True" />
			<asp:RadioButton id="rdChildrenWithErrors" runat="server" GroupName="level" Text="Errors only" AutoPostBack="True" />
			<asp:CheckBox id="chkShowChildren" runat="server" Text="Show children output" AutoPostBack="True" />
			<ads:JobListControl id="JobListControl1" runat="server" />
			<asp:Panel id="childOutput" runat="server">
				<iframe name="child_output" id="child_output" width="100%" height="250" frameborder="0"></iframe>
			</asp:Panel>
		</asp:Panel>
	</form>
</body>
</html>
