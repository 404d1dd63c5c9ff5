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
	/// Controller Properties: the controller service's user variables, and its system variables
	/// read-only.
	/// </summary>
	public class Controller : System.Web.UI.Page
	{
		protected Microsoft.AdsWeb.Controls.Header Header1;
		protected Microsoft.AdsWeb.Controls.VariablesControl UserVariables;
		protected Microsoft.AdsWeb.Controls.VariablesControl SystemVariables;

		private Service _controller;

		private void Page_Load(object sender, System.EventArgs e)
		{
			_controller = AdsSystem.ControllerService;
			_controller.RefreshVariables();

			Header1.PageName = "Controller Properties";
			Header1.PageDescription = _controller.Description;

			UserVariables.Variables = _controller.UserVariables;
			SystemVariables.Variables = _controller.SystemVariables;
			if( !IsPostBack )
			{
				UserVariables.DataBind();
			}
			SystemVariables.DataBind();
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
