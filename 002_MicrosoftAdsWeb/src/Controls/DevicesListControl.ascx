<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.DevicesListControl" %>
<asp:Panel id="DevicePanel" runat="server" style="overflow:auto">
	<asp:DataGrid id="DeviceGrid" runat="server" AutoGenerateColumns="False" Width="100%" CellPadding="2" BackColor="#e5e5ec" style="cursor:pointer">
		<HeaderStyle Font-Bold="True" BackColor="#c0c0d0" />
		<Columns>
			<asp:TemplateColumn HeaderText="Name">
				<ItemTemplate><asp:CheckBox id="chkBox" runat="server" /><img src="images/device_small.gif">&nbsp;<asp:Label id="lblName" runat="server" Text='<%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Name")) %>' /></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Description">
				<ItemTemplate><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Description")) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:BoundColumn DataField="StateDescription" HeaderText="State" />
			<asp:BoundColumn DataField="Control" HeaderText="Managed" />
			<asp:BoundColumn DataField="AdminIPAddr" HeaderText="Admin IP" />
			<asp:TemplateColumn HeaderText="Job Template">
				<ItemTemplate><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "JobTemplate")) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Last Discovery">
				<ItemTemplate><asp:Label id="lblTime" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "LastDiscoveryTime") %>' /></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
</asp:Panel>
<div id="menu" class="popup_menu"><% GetPopupMenu(); %></div>
