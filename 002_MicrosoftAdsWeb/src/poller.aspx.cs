using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Management;


using Microsoft.Ads;
using Microsoft.AdsWeb.Controls;

namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Summary description for Poller.
	/// </summary>
	public class Poller : System.Web.UI.Page
	{
		private ulong nRunning = 0;

		private void Page_Load(object sender, System.EventArgs e)
		{
			JobCollection running = JobCollection.LoadRunning();
			// The count, ids and state values are summed, so starting, ending or changing state
			// usually changes h.
			ulong h = (uint)running.Count;
			ulong rHash = 0;
			foreach(Job j in running)
			{
				// Only jobs actually in the Running state count toward nRunning and rHash.
				if (j.State == Job.JobState.Running)
				{	
					nRunning++;
					rHash+=j.JobID;
					// The running child index is added so progress inside a running job also
					// changes rHash.
					rHash+=(ulong)(uint)j.RunningChildIndex;
				}
				h+=j.JobID;
				h+=(ulong)j.State;
			}
			
			Page.RegisterStartupScript("setjobcount","<script>window.parent.setJobHash(" + h + "," + rHash + "," + nRunning + "); </script>");

		}

		public string RefreshTime
		{
			get
			{
				// The poll interval is shorter while any loaded job is in the Running state.
				if (nRunning > 0)
					return "5";
				else
					return "15";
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
