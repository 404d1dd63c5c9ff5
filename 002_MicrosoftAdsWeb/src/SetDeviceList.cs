/*
 * Shows and edits the devices of the set named in the request. Page_Load throws when that name is
 * empty or matches no set. It binds the set's devices on the first view. On a postback carrying
 * addDevices, it adds each comma-separated name and collects failures in _error for
 * CustomValidator1 to display. Remove takes the selected devices out of the set, while Delete
 * deletes the devices themselves.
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
	/// Summary description for SetDeviceList.
	/// </summary>
	public class SetDeviceList : System.Web.UI.Page
	{
		protected Microsoft.AdsWeb.Controls.Header Header1;
		protected Microsoft.AdsWeb.Controls.DevicesListControl Devices;
		protected System.Web.UI.WebControls.LinkButton btnDeleteDevice;
		protected System.Web.UI.WebControls.LinkButton btnRemoveDevice;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		
		/// <summary>
		/// Failure messages from adding devices, each ending in &lt;BR&gt;.
		/// </summary>
		private string _error="";

		private Set _set;
		private void Page_Load(object sender, System.EventArgs e)
		{
			string setName = Request["set"];
			if( setName == null || setName == "" )
			{
				throw( new Exception ("Invalid Set Name") );
			}

			this._set = Set.GetSet( setName );
			if( this._set == null )
			{
				throw( new Exception ("Unable to find Set " + setName) );
			}

			Header1.PageName = this._set.Name + " Devices";
			Header1.PageDescription = this._set.Description;
			
			if( !IsPostBack )
			{
				GetDevices();
			}
			else
			{
				//check if we're adding devices from the devices dialog.
				string deviceNamesString = Request["addDevices"];
				// A failure for one name is recorded and the remaining names are still added; the
				// list is then rebound so new members show.
				if( deviceNamesString != null && deviceNamesString != "" )
				{
					
					foreach( string deviceName in deviceNamesString.Split(',') )
					{
						try
						{
						
							this._set.AddDevice(deviceName);
						}
						catch( System.Exception ise )
						{
							this._error += ise.Message + "<BR>";
						}

					}
				
					GetDevices();
				}
			}

			// Both buttons pass the list's UniqueID to their client script.
			btnDeleteDevice.Attributes["onclick"] = "onDeleteDevice('"  + Devices.UniqueID + "');";
			btnDeleteDevice.Attributes["title"] = "Delete all selected devices";
			btnRemoveDevice.Attributes["onclick"] = "onRemoveDevice('"  + Devices.UniqueID + "');";
			btnRemoveDevice.Attributes["title"] = "Remove all selected Devices from this set";

		}

		public Set Set
		{
			get   
			{
				return _set;
			}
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
			this.btnDeleteDevice.Click += new System.EventHandler(this.btnDeleteDevice_Click);
			this.btnRemoveDevice.Click += new System.EventHandler(this.btnRemoveDevice_Click);
			this.CustomValidator1.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.CustomValidator1_ServerValidate);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion


		private void btnCreateDevice_Click(object sender, System.EventArgs e)
		{
			GetDevices();
		}

		private void btnDeleteDevice_Click(object sender, System.EventArgs e)
		{
			foreach( string deviceName in Devices.SelectedDevices )
			{
				Device d = Device.GetDevice( deviceName );
				// Deletes each selected device itself, not just its membership in this set.
				d.Delete();
			}
			GetDevices();
		}

		private void CustomValidator1_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// An empty _error leaves the validator valid; otherwise the messages appear after two
			// line breaks.
			if( this._error != "" )
			{
				args.IsValid = false;
				CustomValidator1.Text = "<BR><BR>" + this._error;
			}
		}

		private void btnRemoveDevice_Click(object sender, System.EventArgs e)
		{
			foreach( string deviceName in Devices.SelectedDevices )
			{
				this._set.RemoveDevice( deviceName );
			}
			
			GetDevices();
		}

		private void GetDevices()
		{
			// Rebinding after each change shows the set's current members.
			Devices.DataSource = this._set.Devices;
			Devices.DataKeyField = "Name";
			Devices.DataBind();
		}

	}
}
