/*
 * Renders the main menu as one HTML table written straight to the response. Page_Load loads the
 * set collection into _sets. GetMenu, which must run after Load, then writes five titled sections.
 * Their rows come from MenuUtils, and the two set submenus come from Utils.GetSetsMenu, with one
 * row for each loaded set. Sections are separated by spacers, with none after the last.
 */
namespace Microsoft.AdsWeb.Controls
{
    using System;
    using System.Drawing;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

	using Microsoft.Ads;

	/// <summary>
	///	Summary description for MenuControl.
	/// </summary>
	public class Menu : System.Web.UI.UserControl
	{
		/// <summary>
		/// Filled by Page_Load and read by both set submenus in GetMenu.
		/// </summary>
		SetCollection _sets;

		private void Page_Load(object sender, System.EventArgs e)
		{
			_sets = SetCollection.Load();
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		public void GetMenu()
		{
		    Response.Write("<table cellspacing=\"0\" class=\"main_menu_table\">\r\n");

			Response.Write(MenuUtils.GetTitleRow("Status", "help.aspx"));
			Response.Write(MenuUtils.GetMenuRow("ADS Web Home", "HomePage.aspx", "main_frame"));
			Response.Write(MenuUtils.GetMenuRow("Job History", "JobList.aspx", "main_frame"));
			Response.Write(MenuUtils.GetMenuRow("Controller Properties", "Controller.aspx", "main_frame"));
			Response.Write(MenuUtils.GetSpacer());

			Response.Write(MenuUtils.GetTitleRow("Devices", "help.aspx"));
			// The doubled backslashes reach the page as \' so the quotes survive inside the
			// single-quoted script string that GetMenuRow builds around the link. The empty target
			// is passed to menu_onclick as '' rather than null.
			Response.Write(MenuUtils.GetMenuRow("Create", "javascript:showCreateDeviceDialog(\\'\\')", ""));
			Response.Write(MenuUtils.GetMenuRow("Show", "DeviceList.aspx", "main_frame"));
			// A null "show all" link leaves out the Show All row and its divider. Each set's
			// URL-encoded name replaces _SET_ in the link.
			Response.Write(Utils.GetSetsMenu("Show By Set", null, "SetDeviceList.aspx?set=_SET_", _sets));
			Response.Write(MenuUtils.GetSpacer());

			Response.Write(MenuUtils.GetTitleRow("Sets", "help.aspx"));
			Response.Write(MenuUtils.GetMenuRow("Create", "SetDetails.aspx?new=1", "main_frame"));
			// Here a Show All link is given, so this submenu starts with a Show All row and a
			// divider before the set rows.
			Response.Write(Utils.GetSetsMenu("Show", "SetsConfigure.aspx", "SetDetails.aspx?set=_SET_", _sets));
			Response.Write(MenuUtils.GetSpacer());

			Response.Write(MenuUtils.GetTitleRow("Job Templates", "help.aspx"));
			Response.Write(MenuUtils.GetMenuRow("Create", "JobTemplateDetails.aspx?new=1", "main_frame"));
			Response.Write(MenuUtils.GetMenuRow("Show All", "JobTemplatesConfigure.aspx", "main_frame"));
			Response.Write(MenuUtils.GetSpacer());

			Response.Write(MenuUtils.GetTitleRow("Images", "help.aspx"));
			Response.Write(MenuUtils.GetMenuRow("Add Image", "ImageAdd.aspx?", "main_frame"));
			Response.Write(MenuUtils.GetMenuRow("Show All", "ImagesConfigure.aspx", "main_frame"));

			Response.Write("</table>");
		}
	}
}
