using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.Ads;

namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Lists every device (Devices > Show).
	/// </summary>
	public class DeviceList : System.Web.UI.Page
	{
		protected Microsoft.AdsWeb.Controls.Header Header1;
		protected Microsoft.AdsWeb.Controls.DevicesListControl Devices;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if( !IsPostBack )
			{
				Devices.DataSource = DeviceCollection.LoadAll();
				Devices.DataKeyField = "Name";
				Devices.DataBind();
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
