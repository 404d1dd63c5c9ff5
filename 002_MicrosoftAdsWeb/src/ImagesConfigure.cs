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
	/// Lists the images (Images > Show All), each with Delete.
	/// </summary>
	public class ImagesConfigure : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid ImageGrid;
		protected Microsoft.AdsWeb.Controls.Header Header1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				GetImages();
			}
		}

		public void GetImages()
		{
			ImageGrid.DataSource = ImageCollection.Load();
			ImageGrid.DataKeyField = "Name";
			ImageGrid.DataBind();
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
			this.ImageGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.ImageGrid_ItemDataBound);
			this.ImageGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.ImageGrid_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void ImageGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if (e.CommandName == "Delete")
			{
				string name = (string)ImageGrid.DataKeys[e.Item.ItemIndex];
				Microsoft.Ads.Image.GetImage(name).Delete();
				GetImages();
			}
		}

		private void ImageGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			switch( e.Item.ItemType )
			{
				case ListItemType.Pager:
				case ListItemType.Footer:
				case ListItemType.Header:
					break;
                    
				default:
					LinkButton deleteBT = (LinkButton)((TableRow)e.Item).Cells[0].Controls[0];
					deleteBT.Attributes["onclick"] = "onConfirmDelete();"; 
					break;
			}
		}
	}
}
