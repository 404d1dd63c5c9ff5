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
	/// Summary description for SetList.
	/// </summary>
	public class SetList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Panel div1;
		protected System.Web.UI.WebControls.DataGrid Grid;

		private string onselect;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// onselect is kept only if it passes IsScriptCallback with %NAME%. Otherwise rows get
			// no onclick.
			onselect = Request["onselect"];
			// Rows call a function of the page with their name; other script is not taken.
			if( !Utils.IsScriptCallback(onselect, "%NAME%") )
				onselect = null;


			Grid.DataSource = SetCollection.Load();
			Grid.DataBind();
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
			this.Grid.ItemDataBound	+= new System.Web.UI.WebControls.DataGridItemEventHandler(this.Grid_ItemDataBound);
			this.Load				+= new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Grid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			switch( e.Item.ItemType )
			{
				case ListItemType.Pager:
				case ListItemType.Footer:
				case ListItemType.Header:
					break;

				default:

					// The set name is read from the Label that is second among cell 0's controls,
					// so the column template must keep that order.
					string setName = ((Label)((TableRow)e.Item).Cells[0].Controls[1]).Text ;
					if( onselect != null )
						e.Item.Attributes["onclick"] = onselect.Replace("%NAME%", HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlDecode(setName)) );

					e.Item.Attributes.Add("onmouseover","this.style.backgroundColor='#9e9eb9'");
					e.Item.Attributes.Add("onmouseout","this.style.backgroundColor='#e5e5ec'");

					break;
			}
		}
	}
}
