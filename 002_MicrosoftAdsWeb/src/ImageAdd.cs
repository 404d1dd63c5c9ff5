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
	/// Adds an image to the controller from a source path (Images > Add Image).
	/// </summary>
	public class ImageAdd : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.TextBox txtSourcePath;
		protected System.Web.UI.WebControls.ImageButton btnSave;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected Microsoft.AdsWeb.Controls.Header Header1;

		private void Page_Load(object sender, System.EventArgs e)
		{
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
			this.btnSave.Click += new System.Web.UI.ImageClickEventHandler(this.btnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnSave_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try
			{
				Microsoft.Ads.Image.Add(txtName.Text, txtDescription.Text, txtSourcePath.Text);
			}
			catch (Exception ex)
			{
				CustomValidator1.ErrorMessage = ex.Message + "<BR>";
				CustomValidator1.IsValid = false;
				return;
			}
			Response.Redirect("ImagesConfigure.aspx");
		}
	}
}
