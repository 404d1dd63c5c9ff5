/*
 * Creates or edits a job template and its access control list. Page_Load looks the template up by
 * the "jobtemplate" request value; if that finds nothing, it falls back to the template kept in
 * Session["Template"] from an earlier request. On the first request, new=1 clears the template;
 * otherwise the form is filled from the template and the security panel is shown. Save creates the
 * template when there is none, copies the form into it, writes it with SetInfo and stores it back
 * in the session, so that later postbacks for Update and Delete act on the same object. Any
 * exception in a handler is shown through the validator.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Microsoft.Win32.Security;
using Microsoft.Ads;
using Microsoft.AdsWeb.Controls;

namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Summary description for JobTemplateDetails.
	/// </summary>
	public class JobTemplateDetails : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.ImageButton btnSave;
		protected Microsoft.AdsWeb.Controls.Header Header1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.LinkButton btnDelete;
		protected System.Web.UI.WebControls.TextBox txtcmdScript;
		protected System.Web.UI.WebControls.TextBox txtcmdParameters;
		protected System.Web.UI.WebControls.CheckBox chkcmdSendToDevice;
		protected System.Web.UI.WebControls.CheckBox chkcmdWillReboot;
		protected System.Web.UI.WebControls.RadioButton rdNone;
		protected System.Web.UI.WebControls.RadioButton rdDevice;
		protected System.Web.UI.WebControls.RadioButton rdSet;
		protected System.Web.UI.WebControls.TextBox txtDeviceName;
		protected System.Web.UI.WebControls.TextBox txtSetName;
		protected Microsoft.AdsWeb.Controls.ACLControl ACLControl1;
		private JobTemplate _template = null;
		private String templateName;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected System.Web.UI.WebControls.ImageButton btnUpdate;
		protected System.Web.UI.WebControls.Panel pnlSecurity;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			templateName = Request["jobtemplate"];
			// A null or empty name skips the lookup, leaving _template null.
			if (templateName != "" && templateName != null)
			{
				_template=JobTemplate.GetJobTemplate(templateName);
			}
			
			// The session fallback covers postbacks after Save has created a new template, whose
			// name is not in the URL.
			if (_template==null)
				_template=(JobTemplate)Session["Template"];
			if (!IsPostBack)
			{
				// new=1 is honoured only on the first request, and it discards any template found
				// by name or from the session.
				if (Request["new"]=="1")
				{
					templateName=null;
					Session["Template"]=null;
					_template=null;
				}

				// With new=1 this stores null, so a later Save creates a new template instead of
				// editing the one left in the session.
				Session["Template"]=_template;
				// Query
				if (_template != null)
				{
					txtName.Text = _template.Name;
					// The name of an existing template is made read-only and styled as a label.
					txtName.ReadOnly=true;
					txtName.CssClass="formlabelconstant";
					txtDescription.Text = _template.Description;
					txtcmdScript.Text=_template.Command;
					txtcmdParameters.Text=_template.Parameters;
					chkcmdWillReboot.Checked=_template.WillReboot;
					// Any non-zero Delivery value ticks the send-to-device box.
					chkcmdSendToDevice.Checked=_template.Delivery!=0;
					
					ACLControl1.SecurityDescriptor=_template.GetSecurityDescriptor();
					ACLControl1.DataBind();
					pnlSecurity.Visible=true;
					
					// rdNone is checked first so that a TargetType not matched by the switch still
					// leaves a choice selected.
					rdNone.Checked=true;
					switch (_template.TargetType)
					{
						case JobTemplate.TargetTypeValue.Undefined:
							rdNone.Checked=true;
							break;
						case JobTemplate.TargetTypeValue.Sets:
							rdSet.Checked=true;
							txtSetName.Text=_template.TargetName;
							break;
						case JobTemplate.TargetTypeValue.Devices:
							rdDevice.Checked=true;
							txtDeviceName.Text=_template.TargetName;
							break;
					}
					
					btnDelete.Visible=true;
					btnDelete.Attributes["onclick"]=@"onConfirmDelete();";

				}
				else
				{
					Header1.PageName="Create Job Template";
					pnlSecurity.Visible=false;
				}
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
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnSave.Click += new System.Web.UI.ImageClickEventHandler(this.btnSave_Click);
			this.btnUpdate.Click += new System.Web.UI.ImageClickEventHandler(this.btnUpdate_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnSave_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try
			{
				if (_template == null)
				{
					_template = JobTemplate.Create(txtName.Text, txtDescription.Text, txtcmdScript.Text, txtcmdParameters.Text);
				}
				_template.Description = txtDescription.Text;
				_template.Command = txtcmdScript.Text;
				_template.Parameters = txtcmdParameters.Text;
				// A command ending in .xml, in any case, forces send-to-device off, so Delivery is
				// saved as 0.
				if (_template.Command.ToLower().EndsWith(".xml"))
				{
					chkcmdSendToDevice.Checked = false;
				}
				_template.WillReboot= chkcmdWillReboot.Checked;
				if (chkcmdSendToDevice.Checked)
				{
					_template.Delivery = 1;
				}
				else 
				{
					_template.Delivery = 0;
				}

				// If no target radio button is checked, TargetType and TargetName keep their
				// previous values.
				if (rdNone.Checked)
				{
					_template.TargetType = Microsoft.Ads.JobTemplate.TargetTypeValue.Undefined;
					_template.TargetName = null;
				}
				else if (rdDevice.Checked)
				{
					_template.TargetType = Microsoft.Ads.JobTemplate.TargetTypeValue.Devices;
					_template.TargetName = txtDeviceName.Text;
				}
				else if (rdSet.Checked)
				{
					_template.TargetType = Microsoft.Ads.JobTemplate.TargetTypeValue.Sets;
					_template.TargetName = txtSetName.Text;
				}
				// SetInfo runs only after every property is set, and the access list is bound
				// again afterwards so that it shows the saved template's descriptor.
				_template.SetInfo();
				ACLControl1.SecurityDescriptor=_template.GetSecurityDescriptor();
				ACLControl1.DataBind();
				Session["Template"]=_template;
				pnlSecurity.Visible=true;
			}
			catch (Exception ex)
			{
				// The exception message is shown as the validator's error text.
				CustomValidator1.ErrorMessage = ex.Message + "<BR>";
				CustomValidator1.IsValid=false;
			}

		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			try
			{ 
				_template.Delete();
				Response.Redirect("JobTemplatesConfigure.aspx");
			}
			catch (Exception ex)
			{
				CustomValidator1.ErrorMessage = "Unable to delete: "+ex.Message + "<BR>";
				CustomValidator1.IsValid=false;
			}
		}

		private void btnUpdate_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try
			{
				Microsoft.Win32.Security.SecurityDescriptor sd=ACLControl1.SecurityDescriptor;
				// The descriptor read from the control has its DACL replaced by the one edited in
				// the control before it is written back to the template.
				sd.Dacl=ACLControl1.Dacl;
				_template.SetSecurityDescriptor(sd);
			}
			catch (Exception ex)
			{
				CustomValidator1.ErrorMessage = "Unable to update security descriptor: "+ex.Message + "<BR>";
				CustomValidator1.IsValid=false;
			}
		}

	}
}
