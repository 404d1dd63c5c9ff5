/*
 * Searches jobs with the filter fields and either lists the matches or deletes them. Both buttons
 * call GetQuery, which rebuilds the query field from the filled-in fields by joining one condition
 * per field with AND through AddQuery, and then load a JobCollection with that query. Delete
 * removes the matches that are not running, gives up after about a minute, reports the count
 * through the validator and reruns the search to list what remains.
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
	/// Summary description for JobList.
	/// </summary>
	public class JobList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.TextBox txtCommand;
		protected System.Web.UI.WebControls.TextBox txtTarget;
		protected System.Web.UI.WebControls.DropDownList lstState;
		protected System.Web.UI.WebControls.CheckBox chkToplevelOnly;
		protected Microsoft.AdsWeb.Controls.JobListControl JobListControl;
		protected System.Web.UI.WebControls.ImageButton btnFind;
		protected System.Web.UI.WebControls.TextBox isDefaultQuery;
		protected System.Web.UI.WebControls.ImageButton btnDelete;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected Microsoft.AdsWeb.Controls.DateRangeControl DateRange1;
		
		private string query;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			btnDelete.Attributes["onclick"]=@"OnDeleteAll();";
			// Deleting is offered only when the search is limited to top-level jobs.
			btnDelete.Visible = (chkToplevelOnly.Checked);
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
			this.btnFind.Click += new System.Web.UI.ImageClickEventHandler(this.btnFind_Click);
			this.btnDelete.Click += new System.Web.UI.ImageClickEventHandler(this.btnDelete_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnFind_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try
			{
				GetQuery();
			}
			catch(FormatException)
			{
				// A date that fails to parse stops the search before any job is loaded.
				ShowDateError();
				return;
			}
			JobCollection jobs = JobCollection.Load(query);
			jobs.Sort();
			JobListControl.DataSource = jobs;
			JobListControl.DataBind();

		}

		private void btnDelete_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try
			{
				GetQuery();
			}
			catch(FormatException)
			{
				ShowDateError();
				return;
			}
			JobCollection jobs = JobCollection.Load(query);

			// Deletion has a one-minute budget, measured from after the query has loaded.
			DateTime deadline = DateTime.Now + new TimeSpan(0,0,1,0,0);
			int count = 0;
			foreach(Job j in jobs)
			{
				if( !j.IsRunning() )
				{
					j.Delete();
					count++;
				}
				// The clock is checked after each job, so a single slow Delete can run past the
				// deadline.
				if(DateTime.Now > deadline)
				{
					break;
				}
			}

			// The timeout message appears whenever the clock has passed the deadline, including
			// when the last job in the list was the one that crossed it.
			if (DateTime.Now > deadline)
			{
				CustomValidator1.ErrorMessage = string.Format("{0} jobs deleted. Delete aborted due to timeout.", count);
			}
			else
			{
				CustomValidator1.ErrorMessage = string.Format("{0} jobs deleted.", count);
			}
			// Marking the validator invalid is how the count message is shown to the user.
			CustomValidator1.IsValid=false;
			// The search reruns with the same filters, so the list shows what is left after
			// deleting.
			btnFind_Click(sender, e);
		}

		private void GetQuery()
		{
			// The query is reset on each call so that conditions from an earlier click are not
			// carried over.
			query = "";
			if (chkToplevelOnly.Checked)
			{
				AddQuery("ParentJobID = {0}", "0");
			}
			if (txtDescription.Text != "")
			{
				// A trailing % makes LIKE a starts-with match on the trimmed text.
				AddQuery("Description LIKE '{0}%'", txtDescription.Text.Trim());
			}
			if (txtTarget.Text != "")
			{
				AddQuery("TargetName LIKE '{0}%'", txtTarget.Text.Trim());
			}
			if (txtCommand.Text != "")
			{
				AddQuery("Command LIKE '{0}%'", txtCommand.Text.Trim());
			}
            // Dates in 1900 or earlier are treated as not entered.
            if (DateRange1.StartDate.Year > 1900)
            {
				AddQuery("StartTime >= '{0}'", DateRange1.StartDate.ToString("d MMM yyyy"));
			}
			if (DateRange1.EndDate.Year > 1900)
			{
				// One day is added so that jobs started on the end date are included; an end date
				// of 5 Mar becomes "StartTime <= '6 Mar ...'".
				DateTime endTime = DateRange1.EndDate + (new TimeSpan(1,0,0,0,0));
				AddQuery("StartTime <= '{0}'", endTime.ToString("d MMM yyyy"));
			}
			string state = lstState.SelectedValue.ToLower();
			if (state == "any errors")
			{
				// "any errors" matches every state whose numeric value is above 5.
				AddQuery("State > {0}", "5");
			}
			else if (state != "any")
			{
				// Any other choice is parsed case-insensitively as a JobState name and compared by
				// its numeric value.
				Job.JobState jState = (Job.JobState) Enum.Parse(typeof(Job.JobState),state, true);
				AddQuery("State = {0}", ((uint)jState).ToString());
			}
		}

		// A start or end date that does not parse is reported, and nothing is searched or deleted.
		private void ShowDateError()
		{
			CustomValidator1.ErrorMessage = "Please enter the dates as, for example, 11 Dec 2026.";
			CustomValidator1.IsValid = false;
		}

		private void AddQuery(string itemFormat, string item)
		{
			// Backslashes are doubled before quotes are escaped, so the backslash added in front
			// of a quote is not doubled; for example, it's becomes it\'s.
			string newQuery = string.Format(itemFormat, item.Replace(@"\",@"\\").Replace("'",@"\'"));
			if (query != "")
			{
				query += " AND " + newQuery;
			}
			else
			{
				query = newQuery;
			}
		}
	}
}
