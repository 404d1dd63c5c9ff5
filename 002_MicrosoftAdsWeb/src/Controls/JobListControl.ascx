<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.JobListControl" %>
<asp:Panel id="JobPanel" runat="server" style="overflow:auto">
	<asp:DataGrid id="JobGrid" runat="server" AutoGenerateColumns="False" Width="100%" CellPadding="2" BackColor="#e5e5ec" style="cursor:pointer">
		<HeaderStyle Font-Bold="True" BackColor="#c0c0d0" />
		<Columns>
			<asp:TemplateColumn HeaderText="Job">
				<ItemTemplate><asp:PlaceHolder id="folder" runat="server" /><img src='images/jobstate/<%# DataBinder.Eval(Container.DataItem, "State") %>.gif' border="0">&nbsp;<asp:LinkButton id="lblName" runat="server" CommandName="Properties" Text='<%# DataBinder.Eval(Container.DataItem, "JobID") %>' /></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Description">
				<ItemTemplate><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Description")) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Target">
				<ItemTemplate><asp:LinkButton id="lnkTarget" runat="server" CommandName="GotoTarget" OnClientClick="window.event.cancelBubble = true;" Text='<%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "TargetName")) %>' /></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Command">
				<ItemTemplate><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Command")) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:BoundColumn DataField="State" HeaderText="State" />
			<asp:TemplateColumn HeaderText="Start Time">
				<ItemTemplate><asp:Label id="lblStartTime" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "StartTime") %>' /></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Owner">
				<ItemTemplate><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Owner")) %></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
</asp:Panel>
