using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.AdsWeb.Controls
{
	/// <summary>
	/// Header for dialog pages: title, description and optional logo, without the full-page height
	/// option.
	/// </summary>
	public class HeaderDialog : System.Web.UI.UserControl
	{
		private string _header;
		private string _headerDescription;
		private string _logo;

		public string PageName
		{
			get
			{
				return _header;
			}

			set
			{
				_header = value;
			}
		}

		public string PageDescription
		{
			get
			{
				return _headerDescription;
			}

			set
			{
				_headerDescription = value;
			}
		}

		public string Logo
		{
			get
			{
				return _logo;
			}

			set
			{
				_logo = value;
			}
		}
		
		/// <summary>
		/// A null logo gives an empty style; otherwise the logo is a 32 by 32 pixel background
		/// image.
		/// </summary>
		protected string LogoStyle
		{
			get
			{
				if(_logo != null)
				{
					return "background-image: url(" + _logo + "); width:32px; height:32px;";
				}
				return "";
			}
		}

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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
