/*
 * Lists all sets in a grid keyed by name, with a delete link on each data row that asks for
 * confirmation on the client. The grid is bound on every load, postbacks included. A Delete
 * command looks up the row's set by its key, deletes it and reloads the top window on this page.
 */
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
	/// Summary description for SetsConfigure.
	/// </summary>
	public class SetsConfigure : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid SetGrid;
		protected Microsoft.AdsWeb.Controls.Header Header1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			SetGrid.DataSource = SetCollection.Load();
			SetGrid.DataKeyField = "Name";
			SetGrid.DataBind();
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
			this.SetGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.SetGrid_ItemDataBound);
			this.SetGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.SetGrid_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void SetGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			switch ( e.CommandName ) 
			{
				case "Delete":
					// The row index picks the set's name from DataKeys, which holds the Name key
					// field.
					string setName = (string)SetGrid.DataKeys[e.Item.ItemIndex];
					Set set = Set.GetSet(setName);
					set.Delete();

					Page.RegisterStartupScript(
						"start", "<script>window.top.location.href='default.aspx?frame=SetsConfigure.aspx';</script>"
						);
					return;
                    
			}
		}

		private void SetGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			switch( e.Item.ItemType )
			{
				case ListItemType.Pager:
				case ListItemType.Footer:
				case ListItemType.Header:
					break;
                    
				default:

					// The delete link must be the first control in the row's first cell.
					LinkButton deleteBT = (LinkButton)((TableRow)e.Item).Cells[0].Controls[0];
					deleteBT.Attributes["onclick"] = "onConfirmDelete();"; 
					break;
			}
		}
	}
}
