namespace Microsoft.AdsWeb.Controls
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Microsoft.AdsWeb;

	/// <summary>
	///	Summary description for PopupList.
	/// </summary>
	public class PopupList : System.Web.UI.UserControl
	{
		/// <summary>
		/// Title, FrameSrc and Style are only stored here; nothing in this class reads them, so any
		/// use is in the control's markup.
		/// </summary>
		private string _title;
		private string _framesrc;
		private string _style;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public string FrameSrc
		{
			get { return _framesrc; }
			set { _framesrc = value; }
		}

		public string Style
		{
			get { return _style; }
			set { _style = value; }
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
