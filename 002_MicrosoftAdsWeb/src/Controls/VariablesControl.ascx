<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.VariablesControl" %>
<asp:DataGrid id="VariableGrid" runat="server" AutoGenerateColumns="False" CellPadding="2" BackColor="#e5e5ec">
	<HeaderStyle Font-Bold="True" BackColor="#c0c0d0" />
	<Columns>
		<asp:TemplateColumn>
			<ItemTemplate>&nbsp;<asp:LinkButton id="btnDelete" runat="server" CommandName="delete" Text="Delete" /></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Name">
			<ItemTemplate><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem, "Name")) %></ItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="Value">
			<ItemTemplate><asp:Label id="lblValue" runat="server" /></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>
<asp:Panel id="editControls" runat="server">
	Name <asp:TextBox id="txtName" runat="server" /> Value <asp:TextBox id="txtValue" runat="server" />
	<asp:CheckBox id="chkEncrypted" runat="server" Text="Encrypted" />
	<asp:ImageButton id="btnAddVariable" runat="server" ImageUrl="~/images/green_tick.gif" AlternateText="Add" />
</asp:Panel>
