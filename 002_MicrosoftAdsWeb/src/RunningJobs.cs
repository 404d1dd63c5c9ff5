/*
 * Renders the table of running jobs, with a progress-bar row under each, and lets set jobs expand
 * to show their running device jobs. The expanded sets are kept as a "|"-delimited string taken
 * from the posted form and remembered in Session. Each load also compares the running list with
 * the one this session stored on its previous load. Jobs that have left the list are reloaded and,
 * unless in error, update the adsweb cache. ShowJobs then calls AddJobRow for each running job;
 * AddJobRow adds a progress row through ShowProgressBar and recurses into expanded children.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Ads;


namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Summary description for RunningJobs.
	/// </summary>
	public class RunningJobs : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Table tblCurrent;
		protected System.Web.UI.WebControls.Label lblStart;
		protected System.Web.UI.WebControls.Label lblEnd;
		protected System.Web.UI.WebControls.Label lblStep;
		protected System.Web.UI.WebControls.Table tblRunningJobs;
		protected System.Web.UI.HtmlControls.HtmlImage imgProgress;

		/// <summary>
		/// Searched for "|name|" to decide which sets are expanded, e.g. "|Lab|Web|"; never null
		/// after Page_Load.
		/// </summary>
		string expand;

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.expand = Request.Form["expand"];

			// A postback carries the current choice and saves it; a plain request falls back to
			// what the session last saved.
			if( IsPostBack )
			{
				Session["expand"] = this.expand;
			}
			else
			{
				this.expand = (string)Session["expand"];
			}

			if( this.expand == null )
			{
				this.expand = "";
			}

			ShowRunningJobs();
		}

		public string Expand
		{
			get
			{
				return this.expand;
			}
		}


		private void ShowRunningJobs()
		{
			JobCollection runningJobs = JobCollection.LoadRunning();

			// The list saved by this session's previous load; on the first load it is empty, so no
			// job is treated as finished.
			JobCollection lastJobCollection = (JobCollection)Session["RunningJobs"];

			if( lastJobCollection == null )
			{
				lastJobCollection = new JobCollection();
			}

			foreach( Job lastJob in lastJobCollection )
			{
				// A job from last time that Find no longer returns from the running list is taken
				// to have finished.
				Job j = runningJobs.Find( lastJob );
				if( j == null )
				{
					//if it is not in our new list.. reload the job and save in the cache - finished it.
					// A job deleted since then has nothing to record.
					try
					{
						j = Job.GetJob( lastJob.JobID );
					}
					catch( System.Exception )
					{
						continue;
					}
					if( !j.IsError() )
					{
						// For a set job only the first complete child updates the cache; for any
						// other target the job itself does.
						if( j.TargetType == Job.TargetTypeEnum.Set )
						{
							// if a child job is at step 4, update the adsweb cache.
							foreach( Job cj in j.Children )
							{
								if( cj.State == Job.JobState.Complete )
								{
									cj.UpdateAdsWebCache();
									break;
								}
							}
						}
						else
						{
							j.UpdateAdsWebCache();
						}
					}
				}
			}

			// Saved so the next load of this page in the session can find jobs that finished in
			// between.
			Session["RunningJobs"] = runningJobs;

			#region Do something really stupid to make database queries execute
			/// Somehow the Database.DoQuery() doesn't execute on this page if
			/// we return false. Instead it throws an exception: 
			/// 'System.Web.HttpException (0x80070057): Invalid URL: '
			/// if we try to print the job table.
			ulong hash = (ulong)(runningJobs).Count;
			foreach( Job j in runningJobs )
			{
				hash += j.JobID;
				hash += (uint)j.State;
			}
			#endregion

			// With no running jobs the table gets a single message row and no header.
			if((runningJobs).Count == 0 )
			{
				// no jobs running
				ShowNoRunningJobsRow( tblRunningJobs );
				return;
			}
			else
			{
				// show the jobs that are currently running
				hash = ShowJobs( runningJobs, tblRunningJobs );
			}
		}

		private void ShowNoRunningJobsRow( Table tbl ) 
		{
			TableRow row = new TableRow();
			AddCellToRow("<font class='subsectionheadertext'>There are no jobs running.</font>", ref row);

			tbl.Rows.Add( row );

		}

		private ulong ShowJobs( JobCollection list, Table tbl )
		{
			string[]	columns = new string[] { "Id", "Target", "Name", "  State  ", "Estimated End Time" };
			ulong		hash	= 0;

			CreateHeaderRow( tbl, columns );

			// These widths follow the five columns above by index, so changing the columns means
			// changing these indexes too.
			tbl.Rows[0].Cells[0].Style["width"] = "1%";
			tbl.Rows[0].Cells[1].Style["width"] = "20%";
			tbl.Rows[0].Cells[2].Style["width"] = "20%";
			tbl.Rows[0].Cells[3].Style["width"] = "10%";
			tbl.Rows[0].Cells[4].Style["width"] = "20%";

			#region Do something really stupid to make database queries execute
			/// Somehow the Database.DoQuery() doesn't execute on this page if
			/// we return false. Instead it throws an exception: 
			/// 'System.Web.HttpException (0x80070057): Invalid URL: '
			/// if we try to print the job table.
			hash = (ulong)list.Count;
			int rowCnt = 0;

			foreach( Job j in list )
			{
				hash += j.JobID;
				hash += (uint)j.State;

				// Jobs that are not IsRunning get no row; rowCnt counts the job rows built so that
				// each progress bar gets unique IDs.
				if( j.IsRunning() )
				{
					AddJobRow(0, j, tbl, ref rowCnt );
				}
			}
			#endregion

			return hash;
		}

		private void AddJobRow( int level, Job j, Table tbl, ref int rowCnt )
		{
			int runningChildIndex = j.RunningChildIndex;
			// A negative index is clamped to 0 so it can index Children and show as "1 of n".
			if( runningChildIndex < 0 )
			{
				runningChildIndex = 0;
			}

			TableRow tr = new TableRow();

			// A set job is expanded when expand contains "|" + its target name + "|"; with expand
			// "|Lab|", a job on set Lab shows the minus image and its running children.
			bool expandableRow = ( j.TargetType == Job.TargetTypeEnum.Set ) && ( expand.IndexOf("|" + j.TargetName + "|") >= 0);

			/// Set the image state. -|+
			TableCell cell;
			if( j.TargetType == Job.TargetTypeEnum.Set ) 
			{
				// The spacer is level * 16 + 1 pixels wide: 1 for top-level rows, 17 for children.
				// The +/- image passes the set name to onExpand.
				cell = AddCellToRow(
					string.Format(
						"<table><tr><td><img src='images/{3}.gif' border='0' onclick=\"javascript:onExpand('{4}');\"><img src='images/dot.gif' border=0 width={2}></td><td><a href=\"jobdetail.aspx?id={0}\" target='_parent'>{1}</a>&nbsp;&nbsp;</td></tr></table>",
						j.JobID, j.JobID,
						(level * 16) + 1,
						(expandableRow) ? "minus" : "plus",
						j.TargetName
					),
					ref tr
				);
			}
			else
			{
				cell = AddCellToRow(
					string.Format(
						"<img src='images/dot.gif' border=0 width={2}><a href=\"jobdetail.aspx?id={0}\" target='_parent'>{1}</a>&nbsp;&nbsp;",
						j.JobID, j.JobID,
						(level * 16) + 1
					),
					ref tr
				);

			}
			cell.Attributes["valign"] = "top";

			/// Set Devices
			if( j.TargetType == Job.TargetTypeEnum.Set ) 
			{
				AddCellToRow( string.Format("<a href=\"setdetails.aspx?set={0}\" target='_parent'>{1}</a>", HttpUtility.UrlEncode(j.TargetName), j.TargetName), ref tr );
			}
			else
			{
				AddCellToRow( string.Format("<a href=\"devicedetails.aspx?device={0}\" target='_parent'>{1}</a>", HttpUtility.UrlEncode(j.TargetName), j.TargetName), ref tr );
			}

			/// Set Job Description
			AddCellToRow( string.Format("<a href=\"jobdetail.aspx?id={0}\" target='_parent'>{1}</a>", j.JobID, j.Description), ref tr );

			/// SET STATE
			if( j.TargetType == Job.TargetTypeEnum.Set ) 
			{
				// Set jobs show their child count as the number of devices.
				AddCellToRow( string.Format("{0} Devices", j.Children.Count ), ref tr  );
			}
			else // a device job
			{
				if( j.Children.Count > 0)
				{
					// Example: index 2 with 5 children shows "3 of 5" and the description of child
					// 2.
					AddCellToRow( string.Format("{0} of {1}<BR>{2}", runningChildIndex + 1, j.Children.Count, ((Job)j.Children[ runningChildIndex ] ).Description ), ref tr );
				}
				else
				{
					AddCellToRow( string.Format("{0} of {1}", 0, 0 ), ref tr );
				}
			}

			/// Set Estimated End Time
			TimeSpan timeUntilEnd = j.EstimatedEndTime.Subtract( DateTime.Now  );
			// The end-time cell is only added while the estimate lies in the future, so a late
			// job's row has one cell fewer. Up to one minute the time left is shown in seconds,
			// otherwise in minutes, rounded to whole numbers by the ##### format.
			if( timeUntilEnd.Ticks > 0 )
			{
				if( timeUntilEnd.TotalMinutes <= 1)
				{
					AddCellToRow( string.Format("{0} (in {1:#####} seconds)", j.EstimatedEndTime.ToLongTimeString() , timeUntilEnd.TotalSeconds ), ref tr );
				}
				else 
				{
					AddCellToRow( string.Format("{0} (in {1:#####} minutes)", j.EstimatedEndTime.ToLongTimeString(), timeUntilEnd.TotalMinutes ), ref tr );
				}
			}


			/// Add the row
			tbl.Rows.Add( tr );


			tr = new TableRow();
			// The progress bar gets its own row below the job row, and rowCnt moves on afterwards.
			ShowProgressBar( j, ref tr, rowCnt++ );
			tbl.Rows.Add( tr );

			// Children are only walked when the set is expanded, and only running ones are added,
			// at level 1.
			if( expandableRow )
			{
				foreach( Job aJob in j.Children )
				{
					if( aJob.IsRunning() )
					{
						AddJobRow( 1, aJob, tbl, ref rowCnt );
					}
				}

			}
		}

		private void ShowProgressBar(Job j, ref TableRow tr, int rowCnt )
		{
			// Three empty cells skip the Id, Target and Name columns, so the two-column bar lines
			// up under State and the end time.
			AddCellToRow( "", ref tr );
			AddCellToRow( "", ref tr );
			AddCellToRow( "", ref tr );

			int runningChildIndex = j.RunningChildIndex;

			string w = "";
			double progress = 0d;
			double dstep = 0d;

			/// Calculate progress
			double endTimeSeconds = ((DateTime)j.EstimatedEndTime).Subtract( ((DateTime)j.StartTime)).TotalSeconds;
			double currentTimeSeconds = ((DateTime)DateTime.Now).Subtract( ((DateTime)j.StartTime)).TotalSeconds;

			try
			{
				// A zero duration makes progress infinite or NaN; Convert.ToInt32 then throws
				// OverflowException, which is caught, leaving w empty.
				progress = currentTimeSeconds/endTimeSeconds;
				dstep = (100.0 /endTimeSeconds);

				int iProgress = Convert.ToInt32( progress * 100 );

				// only show 100% right before the job finishes
				if( runningChildIndex == j.Children.Count-1 || iProgress <= 95  )
				{
					w = String.Format("{0:#%}", progress);
				}
				else
				{
					w = String.Format("{0:#%}", 0.95);
				}

			}
			catch( System.OverflowException )
			{

			}

			TableCell tc = new TableCell();
			// The cell ID embeds rowCnt; OnPosition receives it below to place the percent label
			// over this cell.
			tc.ID = "progressCell_" + rowCnt;
			tc.ColumnSpan = 2;
			tc.Style["background"] ="white";
			tc.BorderStyle =  BorderStyle.Solid;
			tc.BorderColor = Color.Black;
			tc.BorderWidth = 1;
			tc.Height = 16;

			// needed to focus the progerss bar in the middle of the progress bar.
			string progressID = "imgProgress" + rowCnt;
			tc.Text = "<table id=\"" + progressID + "\" class=\"time\" DUR=\"1\" REPEATCOUNT=\"indefinite\" onrepeat=\"fnUpdateBar('" + 
				progressID + "', 'lbl_" + progressID + "', " + dstep.ToString() + ")\" " +
				"style=\"BACKGROUND: url(images/green_segement.jpg) fixed repeat-x; WIDTH: " + w + "; HEIGHT: 6px\"	" +
				"border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td></td></tr></table>" +

				"<label id=\"lbl_" + progressID + "\" class=\"ms-percent\" " +
				"style=\"LEFT: 0pt; WIDTH: 100%; POSITION: absolute; TOP: -16px; HEIGHT: 16px; TEXT-ALIGN: center\" >" + w + 
				"</label>";
			tr.Cells.Add( tc );  

			// The script key includes progressID, so each bar registers its own positioning
			// script.
			Page.RegisterStartupScript("pot" + progressID, "<script>OnPosition('lbl_" + progressID + "','progressCell_" + rowCnt + "');</script>");
		}

		private void CreateHeaderRow(Table tbl, string[] columns )
		{
			TableRow hrow = new TableRow();
			hrow.CssClass = "ms-header";
			for(int i = 0; i < columns.Length; i++ )
			{
				TableCell cell = new TableCell();
				cell.Text = "<b>" + columns[i] + "</b>";
				hrow.Cells.Add( cell );
			}

			tbl.Rows.Add( hrow );
		}

		/// <summary>
		/// Returns the new cell so callers can set attributes on it, as AddJobRow does with valign;
		/// cellText goes in as raw HTML.
		/// </summary>
		private TableCell AddCellToRow( string cellText, ref TableRow tr)
		{
			TableCell cell = new TableCell();
			cell.Text = cellText;
			tr.Cells.Add( cell );

			return cell;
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
