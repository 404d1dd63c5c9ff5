/*
 * Edits one set, or creates one when no set is named. Page_Load finds the set by the name saved in
 * ViewState after a save, or else by the set request value. btnSave creates or updates the set and
 * records the name it now has. Name changes reach the browser through onSetNameChange, and
 * deleting reloads the top window on the sets list.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;



using Microsoft.Ads;

namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Summary description for SetDetails.
	/// </summary>
	public class SetDetails : System.Web.UI.Page
	{
		#region Members

		protected System.Web.UI.WebControls.TextBox				txtName;
		protected System.Web.UI.WebControls.TextBox				txtDescription;
		protected System.Web.UI.WebControls.ImageButton			btnSave;
		protected Microsoft.AdsWeb.Controls.Header				Header1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.LinkButton			btnShowDevices;
		protected System.Web.UI.WebControls.LinkButton			btnDelete;

		protected string		setName;
		protected Set			_set = null;

		#endregion

		#region Events

		private void Page_Load(object sender, System.EventArgs e)
		{
			// After a save the set is known by the name it was saved under.
			this.setName = ViewState["set"] != null ? (string)ViewState["set"] : Request["set"];

			if( this.setName != "" && this.setName != null ) 
			{
				// The set is loaded on every request, postbacks included, so the click handlers
				// that run after Page_Load act on it.
				this._set = Set.GetSet( this.setName );
			}

			if( !IsPostBack )
			{
				// Fields are only filled on the first view, so posted edits are not overwritten.
				if( this._set != null ) 
				{
					this.txtName.Text	= this._set.Name;
					this.txtDescription.Text = this._set.Description;

					this.btnShowDevices.Visible	= true;
					this.btnDelete.Visible		= true;

					this.btnDelete.Attributes["onclick"] = "onConfirmDelete();";
				}
				else 
				{
					Header1.PageName	="Create Set";
				}
			}
		}

		#endregion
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
			this.btnShowDevices.Click   += new System.EventHandler(this.btnShowDevices_Click);
			this.btnDelete.Click		+= new System.EventHandler(this.btnDelete_Click);
			this.btnSave.Click			+= new System.Web.UI.ImageClickEventHandler(this.btnSave_Click);
			
			this.Load					+= new System.EventHandler(this.Page_Load);

		}
		#endregion


		private void btnSave_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if( this._set == null ) 
			{
				// Creating a set always reports the name, since the browser has not seen it yet.
				this._set = Set.Create( this.txtName.Text, this.txtDescription.Text );
								
				//register set change (new name)
				RegisterSetChange( this.txtName.Text );
			}
			else 
			{
				if( this._set.Name != this.txtName.Text )
				{
					//register set change (new name)
					RegisterSetChange( this.txtName.Text );
				}
				
				// The name comparison above must come before this assignment, or a rename would
				// never be reported.
				this._set.Name				= this.txtName.Text;
				this._set.Description		= this.txtDescription.Text;

				this._set.SetInfo();
			}

			this.btnShowDevices.Visible	= true;
			// Later postbacks load the set by this name, so a renamed set is still found.
			ViewState["set"] = this._set.Name;
		}

		private void btnShowDevices_Click(object sender, System.EventArgs e)
		{
			Response.Redirect( "SetDeviceList.aspx?set=" + HttpUtility.UrlEncode(this._set.Name) );
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			this._set.Delete();

			// Loads default.aspx with the sets list frame in the top window, since this page's set
			// no longer exists.
			Page.RegisterStartupScript("start", "<script>window.top.location.href='default.aspx?frame=SetsConfigure.aspx';</script>" );

		}

		private void RegisterSetChange( string name )
		{
			Page.RegisterStartupScript("setNameChange", "<script>onSetNameChange('" + HttpUtility.JavaScriptStringEncode(name) + "');</script>" );
		}
	}
}
