<%@ Control Language="c#" AutoEventWireup="false" Inherits="Microsoft.AdsWeb.Controls.DateRangeControl" %>
<asp:DropDownList id="lstDateRange" runat="server">
	<asp:ListItem Value="Any">Any time</asp:ListItem>
	<asp:ListItem Value="LastDay">Last day</asp:ListItem>
	<asp:ListItem Value="LastTwoDays">Last two days</asp:ListItem>
	<asp:ListItem Value="LastWeek">Last week</asp:ListItem>
	<asp:ListItem Value="LastMonth">Last month</asp:ListItem>
	<asp:ListItem Value="Range">Date range</asp:ListItem>
</asp:DropDownList>
from <asp:TextBox id="txtStartTime" runat="server" Columns="12" /> to <asp:TextBox id="txtEndTime" runat="server" Columns="12" />
