namespace Microsoft.AdsWeb.Controls
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

	/// <summary>
	///	Summary description for CollapsableSection.
	/// </summary>
	public class CollapsableSection : System.Web.UI.UserControl
	{
		private string _title;
		private string _target;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The script key includes the ClientID so each section on a page registers its own
			// Section_Init call; a shared key would keep only the first.
			this.Page.RegisterStartupScript("section" + this.ClientID, "<script>Section_Init('" + this.ClientID + "');</script>");
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public string Target
		{
			get { return _target; }
			set { _target = value; }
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
	}
}
