namespace Microsoft.AdsWeb
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Microsoft.Ads;
	
	/// <summary>
	/// Summary description for taskControl.
	/// </summary>
	public class TaskControl : System.Web.UI.Page
	{
		private string _error = "";
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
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

		/// <summary>
		/// Streams one script per device and flushes it before Manage runs, so the browser shows
		/// progress while control is being changed.
		/// </summary>
		public void DoIt()
		{
			string onStatusChange = Request["onStatusChange"];
			string manage = Request["manage"];
			string devices = Request["devices"];
			
			// onStatusChange names a function of the page; onDone is this site's page to go back to.
			if (manage == "" || !Utils.IsScriptCallback(onStatusChange, null) || !Utils.IsLocalUrl(Request["onDone"])) {
				throw new Exception("Invalid Arguments to TakeControl.aspx");
			}

			string message;

			// manage "0" releases control; any other non-empty value takes it.
			if (manage == "0") {
				message = "Releasing control of {0}";
			}
			else {
				message = "Taking control of {0}";
			}

			// A device that cannot be found throws and ends the loop. Errors from Manage or the
			// callback are gathered in _error and the loop goes on.
			foreach (string deviceName in devices.Split(',')) {
				Device device = Device.GetDevice(deviceName);
				if (device == null) {
					throw new Exception("Unable to get device " + deviceName);
				}
				
				try { // inner try: device updates
					Response.Write("<script>showMessage('" + HttpUtility.JavaScriptStringEncode(string.Format(message, deviceName)) +"');</script>");
					Response.Flush();
					
					if (manage == "0") {
						device.Manage(false);
					} else {
						device.Manage(true);
					}
					
					// An empty onStatusChange skips the per-device callback.
					if (onStatusChange != "") {
						Response.Write (string.Format("<script>{0}('{1}','{2}','{3}');</script>",
							onStatusChange,
							HttpUtility.JavaScriptStringEncode(device.Name),
							device.Control.ToString(),
							device.StateDescription
						));
					}
				} 
				catch (Exception e)  { // inner catch: device updates
					_error = _error + e.Message + "<BR>";
				}
			} // end foreach
		
			string onDone = Request["onDone"];
			
			// Redirects to onDone only when every device succeeded; otherwise it shows the
			// gathered errors with a close link back to onDone.
			if (_error == "")
			{
                Response.Write ("<script>location.replace('" + HttpUtility.JavaScriptStringEncode(onDone) + "');</script>");
            }
            else
            {
                _error = _error.Replace("'", "\\'");
                _error = _error.Replace("\r\n", "<BR>");

                Response.Write ("<script>showError('" + _error + "');</script>");
                Response.Write ("<div align=center><a href=\"" + HttpUtility.HtmlAttributeEncode(onDone) + "\"><img src='images/button_close.gif' border=0></a></div>");
            }
        }
	}
}
