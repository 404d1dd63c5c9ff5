/*
 * Shows one job, chosen by the "id" request value, together with its ancestors and either its own
 * output or its child jobs. Page_Load loads the job into _job and shows the stop button instead of
 * the delete button while the job runs. On the first request it renders at the display level
 * stored in a cookie. ShowData takes one of two paths: a job with no children exposes its standard
 * output and error through GetStdOut and GetError, while a job with children binds them to the job
 * list control at the chosen level. The radio buttons store a new level in the cookie and render
 * again, and ShowParents writes the chain of ancestors, top first, straight into the response.
 */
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
	/// Summary description for JobDetail.
	/// </summary>
	public class JobDetail : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Table tblTasks;
		protected System.Web.UI.WebControls.Panel pnlTaskDetails;
		protected System.Web.UI.WebControls.Panel pblOutput;
		protected System.Web.UI.WebControls.Panel childOutput;
		protected System.Web.UI.WebControls.Table tblOutput;
		protected Microsoft.AdsWeb.Controls.Header Header1;
		protected Microsoft.AdsWeb.Controls.JobListControl JobListControl1;
		protected Microsoft.Web.UI.WebControls.TabStrip TabStrip1;
		protected System.Web.UI.WebControls.RadioButton rdOneLevel;
		protected System.Web.UI.WebControls.RadioButton rdAllChildren;
		protected System.Web.UI.WebControls.RadioButton rdChildrenWithErrors;
		protected System.Web.UI.WebControls.ImageButton btnStop;
		protected System.Web.UI.WebControls.CheckBox chkShowChildren;
		protected System.Web.UI.WebControls.ImageButton btnDelete;
		protected Microsoft.Web.UI.WebControls.MultiPage MultiPage1;
		private Job _job;
		private string _stdOut;
		private string _stdErr;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			string strJobID=Request["id"];

			if (strJobID == null)
				throw new Exception("A job ID must be specified.");

			// An id that is not an unsigned decimal number makes Convert.ToUInt64 throw, so the
			// page fails before any control is touched.
			_job=Job.GetJob(Convert.ToUInt64(strJobID));

			// Only a running job swaps the buttons; in any other state both buttons keep the
			// visibility the markup gives them.
			if (_job.State == Job.JobState.Running)
			{
				btnStop.Visible=true;
				btnDelete.Visible=false;
			}

			// On a postback the render is left to the event handlers, which call ShowData
			// themselves with the level just chosen.
			if (!IsPostBack)
			{
				ShowData(GetDisplayLevel());
			}
		}

		public Job Job
		{
			get
			{
				return _job;
			}
		}

		public String StartTime 
		{
			get
			{
				// States ordered before Running in the enum mean the job has not started, so an
				// empty string is shown instead of an unset start time.
				if (Job.State < Job.JobState.Running)
					return "";

				return Job.StartTime.ToString();
			}
		}

		public String EndTime 
		{
			get
			{
				// A tick count of zero or less is taken to mean the job has not finished.
				if (Job.EndTime.Ticks <= 0)
					return "";

				return Job.EndTime.ToString();
			}
		}


		public String TotalTime 
		{
			get
			{
				if (Job.EndTime.Ticks <= 0)
					return "";

				TimeSpan ts = Job.EndTime-Job.StartTime;


				// Only the two largest non-zero units are kept: 1 day 2 h 30 min gives "1day 2h
				// 30min", 3 h 5 min 40 s gives "3h 5min", and 45 s gives "45secs".
				if (ts.Days>0)
					return string.Format("{0}day {1}h {2}min", ts.Days, ts.Hours, ts.Minutes);
				else if (ts.Hours>0)
					return string.Format("{0}h {1}min", ts.Hours, ts.Minutes);
				else if (ts.Minutes>0)
					return string.Format("{0}min  {1}s", ts.Minutes, ts.Seconds);
				else
					return string.Format("{0}secs", ts.Seconds);
			}
		}

		public string GetStdOut()
		{
			return _stdOut;
		}
		
		public string GetError()
		{
			return _stdErr;
		}

		/// <summary>
		/// The display argument matters only for a job with children; a job without children shows
		/// its own output instead of the child list.
		/// </summary>
		public void ShowData(JobListControl.DisplayLevelValue display)
		{
			// if no children, show stdout/stderr

			if ( Job.Children.Count == 0 )
			{
				pnlTaskDetails.Visible = false;
				_stdOut = _job.GetOutput(Job.OutputType.StandardOut);
				_stdErr = _job.GetOutput(Job.OutputType.StandardError);

                // When standard output is empty but standard error has text, the second tab is
                // selected so the errors are visible first.
                if (_stdOut == null || _stdOut == "")
                {
                    if (!string.IsNullOrEmpty(_stdErr))
                        TabStrip1.SelectedIndex = 1;
                }

				childOutput.Visible=false;
			}
			else
			{
				pblOutput.Visible = false;

				JobListControl1.DataSource = Job.Children;
				childOutput.Visible=chkShowChildren.Checked;

				if (chkShowChildren.Checked)
					JobListControl1.ClientRowClick = "ShowOutput(_JOBID_);";
				if (childOutput.Visible)
					this.Page.RegisterStartupScript("child", "<script>ShowOutput(-1);</script>");

				JobListControl1.DisplayLevel = display;
				// The radio buttons are set before DataBind so that the checked button matches the
				// level being rendered.
				UpdateRadioButtons();
				JobListControl1.DataBind();
			}
		}

		public void ShowParents()
		{
			// The recursive overload writes every ancestor first, and then the job itself is
			// written without a link because it is the current page.
			ShowParents(Job.ParentJob,0);
			Response.Write(String.Format("<img src='{0}' border=0>&nbsp;{2} {1}<BR>", getStateIcon(Job), Job.Description, Job.JobID));
			return;
		}

		/// <summary>
		/// Returns the depth of the top ancestor. Trace for a job with parent P and grandparent G:
		/// ShowParents(P,0) calls ShowParents(G,1), which calls ShowParents(null,2) and gets 2
		/// back. G is written with a spacer of (2-1)*16 = 16 px, then P with a spacer of 32 px, so
		/// each line after G is indented further.
		/// </summary>
		public int ShowParents(Job current, int level)
		{
			//
			// First recursion branch, at the bottom walk down to the very top.
			//
			if (current == null)
				return level;

			//
			// Continue rendering parent's.
			//
			int indent = ShowParents(current.ParentJob, level+1);

			Response.Write(String.Format("<a href='jobdetail.aspx?id={0}'><img src='{1}' border=0>&nbsp;{3} {2}</a><br>",current.JobID, getStateIcon(current), current.Description, current.JobID));
			Response.Write(String.Format("<img src='images/dot.gif' width='{0}' border=0>", (indent - level)*16));
			return indent;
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
			this.btnStop.Click += new System.Web.UI.ImageClickEventHandler(this.btnStop_Click);
			this.btnDelete.Click += new System.Web.UI.ImageClickEventHandler(this.btnDelete_Click);
			this.rdOneLevel.CheckedChanged += new System.EventHandler(this.rdOneLevel_CheckedChanged);
			this.rdAllChildren.CheckedChanged += new System.EventHandler(this.rdAllChildren_CheckedChanged);
			this.rdChildrenWithErrors.CheckedChanged += new System.EventHandler(this.rdChildrenWithErrors_CheckedChanged);
			this.chkShowChildren.CheckedChanged += new System.EventHandler(this.chkShowChildren_CheckedChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion


		private void rdOneLevel_CheckedChanged(object sender, System.EventArgs e)
		{
			SetDisplayLevel(JobListControl.DisplayLevelValue.One);
		}

		private void rdAllChildren_CheckedChanged(object sender, System.EventArgs e)
		{
			SetDisplayLevel(JobListControl.DisplayLevelValue.All);
        }

		private void rdChildrenWithErrors_CheckedChanged(object sender, System.EventArgs e)
		{
			SetDisplayLevel(JobListControl.DisplayLevelValue.Errors);
        }

		private void btnStop_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			_job.Stop();
			Response.Redirect(System.Web.HttpContext.Current.Request.RawUrl);
		}

		private void btnDelete_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			_job.Delete();
			Response.Redirect("homepage.aspx");
		}
        
		private void chkShowChildren_CheckedChanged(object sender, System.EventArgs e)
		{
			ShowData(GetDisplayLevel());
		}        

		private static String getStateIcon(Job j)
		{
			// The icon path is built from the state's enum name; for example, Running gives
			// images/jobstate/Running.gif.
			return String.Format("images/jobstate/{0}.gif", j.State.ToString());
		}

		private void UpdateRadioButtons()
		{
			// Any level other than All or One checks the errors button.
			if (JobListControl1.DisplayLevel == JobListControl.DisplayLevelValue.All)
				rdAllChildren.Checked=true;
			else if (JobListControl1.DisplayLevel == JobListControl.DisplayLevelValue.One)
				rdOneLevel.Checked=true;
			else
				rdChildrenWithErrors.Checked=true;
		}

		private JobListControl.DisplayLevelValue GetDisplayLevel()
		{
			HttpCookie ck=Request.Cookies["JobDetailsDisplay"];
			// A missing cookie, or a value that does not parse case-insensitively as a level,
			// falls back to One.
			if (ck == null) return JobListControl.DisplayLevelValue.One;

            try
			{
				return (JobListControl.DisplayLevelValue) Enum.Parse(typeof(JobListControl.DisplayLevelValue), ck.Value, true);
			}
			catch(Exception) {}

			return JobListControl.DisplayLevelValue.One;
		} 

		private void SetDisplayLevel(JobListControl.DisplayLevelValue display)
		{

			HttpCookie ck=new HttpCookie("JobDetailsDisplay", display.ToString());
			ck.Expires = DateTime.Now.AddYears(10);
			Response.Cookies.Add(ck);

			// The new level is passed in directly because the cookie just added to Response is not
			// in this request's cookies yet.
			ShowData(display);
		}

	}
}
