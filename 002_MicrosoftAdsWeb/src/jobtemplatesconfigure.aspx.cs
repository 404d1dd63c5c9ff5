using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Microsoft.Ads;
using Microsoft.AdsWeb.Controls;

namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Summary description for JobTemplatesConfigure.
	/// </summary>
	public class JobTemplatesConfigure : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid TemplateGrid;
		protected Microsoft.AdsWeb.Controls.Header Header1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				// The grid is loaded only on the first request. On postback it is rebuilt from
				// view state.
				GetJobTemplates();
			} 
		}

		public  void  GetJobTemplates()
		{
			this.TemplateGrid.DataSource = JobTemplateCollection.Load();
			// Name is the data key so a row's delete command can find its template.
			this.TemplateGrid.DataKeyField = "Name";
			TemplateGrid.DataBind();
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
			this.TemplateGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.TemplateGrid_ItemDataBound);
			this.TemplateGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.TemplateGrid_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void TemplateGrid_ItemCommand(object source, DataGridCommandEventArgs e)
		{
			if (e.CommandName == "Delete")
			{
				// The key is taken by row index. After deleting, the list is reloaded so the rows
				// match the store again.
				string name = (string)this.TemplateGrid.DataKeys[e.Item.ItemIndex];
				JobTemplate jt = JobTemplate.GetJobTemplate(name);
				jt.Delete();
				this.GetJobTemplates();
			}
		}

		private void TemplateGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			ListItemType itemType = e.Item.ItemType;

			if (itemType != ListItemType.Header && itemType != ListItemType.Footer && itemType != ListItemType.Separator)
			{
				// The first control in the first cell is the delete link, which gets the
				// confirmation script.
				LinkButton lnkNm = (LinkButton) e.Item.Cells[0].Controls[0];
				lnkNm.Attributes["onclick"] = @"onConfirmDelete();";	
			}
		}
	}
}
