/*
 * Dialog page for picking devices. Find filters the device list by prefix matches. OK passes the
 * chosen names, comma-separated, to a script callback supplied in the request, then closes the
 * window. Double-clicking a device posts back as if OK were clicked.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Microsoft.Ads;

namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Summary description for SelectDeviceDialog.
	/// </summary>
	public class SelectDeviceDialog : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.ImageButton btnOk;
		protected System.Web.UI.WebControls.ImageButton btnFind;
		protected System.Web.UI.WebControls.TextBox txtAdminIPAddr;
		protected Microsoft.AdsWeb.Controls.DevicesListControl Devices;
		protected Microsoft.AdsWeb.Controls.HeaderDialog Header1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Devices.DoubleClickCommand = this.Page.GetPostBackEventReference(btnOk, "");

			if( !IsPostBack )
			{
				// The first view binds an empty collection, so no devices are listed until Find is
				// used.
				Devices.DataSource = new DeviceCollection();
				Devices.DataKeyField = "Name";
				Devices.DataBind();
			}

			Header1.PageName = this.Title;

		}

		public string Title
		{
			get {
				string title = Request["title"];
				if( string.IsNullOrEmpty(title) )
				{
					title = "Select Device";
				}
				return title;
			}
		}





		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
			this.btnFind.Click += new System.Web.UI.ImageClickEventHandler(this.btnFind_Click);
			this.btnOk.Click += new System.Web.UI.ImageClickEventHandler(this.btnOk_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnOk_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string names = "";
			// Example: selected dev1 and dev2 give "dev1,dev2".
			foreach( string name in Devices.SelectedDevices ) 
			{
				if( names != "" ) 
				{
					names += ",";
				}

				names += name;
			}

			string action = Request["action"];
			// The action calls a function of the opening page with the names; other script is refused.
			if( !Utils.IsScriptCallback(action, "_DEVICES_") )
			{
				throw( new Exception("Invalid action") );
			}
			// The placeholder becomes the names escaped for a script string, so f('_DEVICES_')
			// turns into f('dev1,dev2').
			action = action.Replace("_DEVICES_", HttpUtility.JavaScriptStringEncode(names) );
				
			Response.Write( "<script>" + action + "; window.close();</script>"  );

			// Ends the response so nothing is rendered after the script.
			Response.End();
		}

		private void btnFind_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string query = "";

			// Without the show-controller option, the filter always starts with ADSService=0.
			if( !Utils.IsShowControllerEnabled() )
			{
				query = "ADSService=0";
			}

			if( txtName.Text != "" )
			{
				// Quotes are doubled and the trimmed text gets a trailing % for a prefix match. A
				// name of web alone gives "Name LIKE 'web%'"; any further clause is joined with
				// AND.
				AddClause( "Name LIKE '" +  txtName.Text.Trim().Replace("'", "''") + "%'", ref query );
			}

			if( txtDescription.Text != "" )
			{
				AddClause( "Description LIKE '" +  txtDescription.Text.Trim().Replace("'", "''") + "%'", ref query );
			}

			if( txtAdminIPAddr.Text != "" )
			{
				AddClause( "AdminIPAddr LIKE '" +  txtAdminIPAddr.Text.Trim().Replace("'", "''") + "%'", ref query );
			}

			Devices.DataSource = DeviceCollection.Load( query );
			Devices.DataKeyField = "Name";
			Devices.DataBind();
		}

		/// <summary>
		/// Puts " AND " between clauses, so an empty query gets the clause alone.
		/// </summary>
		private void AddClause( string clause, ref string query )
		{
			if( query != "" )
			{
				query += " AND ";
			}
			query += clause;
		}
	}
}
