/*
 * Edits an existing device's fields and user variables, or creates a device when the "device"
 * query value is empty, missing or paired with new=1. Page_Load picks the mode on every request by
 * looking the device up into _device; a null result hides the variables panel and skips filling
 * the form. btnSave_Click runs after Page_Load on a postback, so it sees the same _device: it
 * creates the device when none was found, then writes the description, job template, admin IP and
 * admin MAC. Any exception from these calls is shown through CustomValidator1 instead of
 * propagating.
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
	/// Shows and saves a device's fields and user variables; ?new=1 creates a device.
	/// </summary>
	public class DeviceDetails : System.Web.UI.Page
	{
		protected Microsoft.AdsWeb.Controls.Header Header1;
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.TextBox txtJobTemplate;
		protected System.Web.UI.WebControls.TextBox txtAdminIPAddr;
		protected System.Web.UI.WebControls.TextBox txtAdminMAC;
		protected System.Web.UI.WebControls.ImageButton btnSave;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected System.Web.UI.WebControls.Panel pnlVariables;
		protected Microsoft.AdsWeb.Controls.VariablesControl VariablesControl1;
		protected Microsoft.AdsWeb.Controls.PopupList PopupList1;

		/// <summary>
		/// Null means create mode. It is set afresh on each request, because the page object does
		/// not outlive a request.
		/// </summary>
		private Device _device = null;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string deviceName = Request["device"];
			// With new=1 the lookup is skipped even for a named device, so the form always opens
			// empty for creation.
			if( deviceName != null && deviceName != "" && Request["new"] != "1" )
			{
				_device = Device.GetDevice( deviceName );
			}

			PopupList1.FrameSrc = "JobTemplateList.aspx?allowNone=1&onselect=" + HttpUtility.UrlEncode("window.parent.setJobTemplate('%NAME%');");

			if( _device == null )
			{
				Header1.PageName = "Create Device";
				pnlVariables.Visible = false;
				return;
			}

			Header1.PageName = _device.Name;
			VariablesControl1.Variables = _device.Variables;
			// The fields are filled only on the first GET, so a postback keeps the text the user
			// typed. Name is made read-only because saving an existing device never writes its
			// name.
			if( !IsPostBack )
			{
				txtName.Text = _device.Name;
				txtName.ReadOnly = true;
				txtDescription.Text = _device.Description;
				txtJobTemplate.Text = _device.JobTemplate;
				txtAdminIPAddr.Text = _device.AdminIPAddr;
				txtAdminMAC.Text = _device.GetHWAddrAsString( DeviceHWAddr.TypeValue.AdminMAC );
				VariablesControl1.DataBind();
			}
		}

		public Device Device
		{
			get
			{
				return _device;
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
			bool created = false;
			try
			{
				if( _device == null )
				{
					// Only the name and description go to Create. The description is written again
					// below together with JobTemplate, so both steps share the same SetInfo call.
					_device = Device.Create( txtName.Text, txtDescription.Text );
					created = true;
				}

				_device.Description = txtDescription.Text;
				_device.JobTemplate = txtJobTemplate.Text;
				_device.SetInfo();

				// A null AdminIPAddr compares as "", so an empty box for a device with no admin IP
				// skips SetAdminIPAddr. For example, a stored null and an empty box make no call,
				// while a stored null and a typed address do.
				if( txtAdminIPAddr.Text != (_device.AdminIPAddr == null ? "" : _device.AdminIPAddr) )
				{
					_device.SetAdminIPAddr( txtAdminIPAddr.Text );
				}
				_device.SetHWAddr( DeviceHWAddr.TypeValue.AdminMAC, txtAdminMAC.Text );
			}
			catch( Exception ex )
			{
				// The trailing <BR> separates this message from the other validators' messages.
				// The return skips the redirect, so the user stays on the page with the error.
				CustomValidator1.ErrorMessage = ex.Message + "<BR>";
				CustomValidator1.IsValid = false;
				return;
			}

			if( created )
			{
				// The device's own URL makes later loads take the edit path, which shows the
				// variables panel for the new device.
				Response.Redirect( "DeviceDetails.aspx?device=" + HttpUtility.UrlEncode(_device.Name) );
			}
		}
	}
}
