using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Ads;

namespace Microsoft.AdsWeb.Controls
{
	/// <summary>
	/// Lists jobs in a grid, optionally expanded with child jobs indented by depth, with row click
	/// handling.
	/// </summary>
	public class JobListControl : System.Web.UI.UserControl
	{
		/// <summary>
		/// One shows only the given jobs, All expands every descendant, and Errors expands only
		/// below jobs in error.
		/// </summary>
		public enum DisplayLevelValue
		{
			One,
			All,
			Errors
		}

		protected System.Web.UI.WebControls.DataGrid JobGrid;

		private DisplayLevelValue _displayLevel=DisplayLevelValue.One;

		/// <summary>
		/// Delegate for the ItemCommand Event.  The JobListCommandEventArgs class
		/// contains the particular data.
		/// </summary>
		/// 
		public delegate void JobListCommandEventHandler(object sender, JobListCommandEventArgs e);
		
		/// <summary>
		/// The event raised when the user selects a command on the list.
		/// </summary>
		/// 
		public event JobListCommandEventHandler ItemCommand;

		private string _nameClickCommand = null;

		private string _clientRowClick = null;
		private string _clientRowDoubleClick = null;

		protected System.Web.UI.WebControls.Panel JobPanel;
		
		protected virtual void OnItemCommand(JobListCommandEventArgs e)
		{
			if (ItemCommand != null)
			{
				ItemCommand(this, e);
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		public object DataSource
		{
			get
			{
				return JobGrid.DataSource;
			}

			set
			{
				JobGrid.DataSource = value;
			}
		}

		public DisplayLevelValue DisplayLevel
		{
			get
			{
				return _displayLevel;
			}

			set
			{
				_displayLevel = value;
			}
		}
		
		// recursive function to append the children of a job to the
		//  result collection, descending as far as the display level allows
		private void AddChildren(JobCollection result, Job j, int level)
		{
			foreach(Job child in j.Children)
			{
				// Tag holds the nesting depth, which later sets the indent width of the row.
				child.Tag = level;
				result.Add(child);
				// Under Errors the children of an error job are all listed, and each is expanded
				// further when it is in error itself.
				if( (DisplayLevel == DisplayLevelValue.All) ||  ( child.IsError() && (DisplayLevel == DisplayLevelValue.Errors) ) )
				{
					AddChildren(result, child, level+1);
				}
			}
		}

		public override void DataBind()
		{
			// At level One the data source is bound as given; otherwise it must be a
			// JobCollection, which is replaced by the flattened tree.
			if(DisplayLevel != DisplayLevelValue.One)
			{
				JobCollection result = new JobCollection();

				foreach(Job j in (JobCollection)JobGrid.DataSource)
				{
					j.Tag = 0;
					result.Add(j);
					if( (DisplayLevel == DisplayLevelValue.All) ||  ( j.IsError() && (DisplayLevel == DisplayLevelValue.Errors) ) )
					{
						AddChildren(result, j, 1);
					}
				}

				JobGrid.DataSource = result;
			}

			// JobID is always the key, so ItemCommand can read DataKeys as ulong.
			JobGrid.DataKeyField = "JobID";
			JobGrid.DataBind();
		}

		public string NameClickCommand
		{
			get
			{
				if(_nameClickCommand == null)
					return "Properties";
				else
					return _nameClickCommand;
			}

			set
			{
				_nameClickCommand = value;
			}
		}

		public string ClientRowClick
		{
			get
			{
				return _clientRowClick;
			}

			set
			{
				_clientRowClick = value;
			}
		}

		public string ClientRowDoubleClick
		{
			get
			{
				return _clientRowDoubleClick;
			}

			set
			{
				_clientRowDoubleClick = value;
			}
		}

		/// <summary>
		/// The height to give the list.
		/// </summary>
		public Unit Height
		{
			get
			{
				return JobPanel.Height;
			}

			set
			{
				JobPanel.Height = value;
			}
		}

		/// <summary>
		/// The width to give the list.
		/// </summary>
		public Unit Width
		{
			get
			{
				return JobPanel.Width;
			}

			set
			{
				JobPanel.Width = value;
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
			this.JobGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.JobGrid_ItemDataBound);
			this.JobGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.JobGrid_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void JobGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			ulong uiJobID = (ulong)JobGrid.DataKeys[e.Item.ItemIndex];

			// Special case the properties command to go to the
			// JobDetail page.
			//
			if(e.CommandName == "Properties")
			{
				// Properties and GotoTarget are handled by redirecting and are never raised to
				// ItemCommand listeners.
				Response.Redirect("JobDetail.aspx?id=" + uiJobID);
			}
			else if(e.CommandName == "GotoTarget")
			{
				Job job = Job.GetJob(uiJobID);
				// A target of any other kind leaves the request on the current page with no event
				// raised.
				if(job.TargetType == Job.TargetTypeEnum.Device)
				{
					Response.Redirect("DeviceDetails.aspx?device=" + HttpUtility.UrlEncode(job.TargetName));
				}
				else if(job.TargetType == Job.TargetTypeEnum.Set)
				{
					Response.Redirect("SetDetails.aspx?set=" + HttpUtility.UrlEncode(job.TargetName));
				}				
			}
			else
			{
				OnItemCommand(new JobListCommandEventArgs(uiJobID, e.CommandName));
			}
		}
		
		private void JobGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			ListItemType itemType = e.Item.ItemType;
			
			switch(itemType)
			{
				case ListItemType.Header:
				case ListItemType.Footer:
				case ListItemType.Separator:
					return;
				default:
					break;
			}

			// Data items

			Job job = (Job)e.Item.DataItem;

			// Only rows with a positive depth are indented, 16 pixels per level; depth 2 gives a
			// 32 pixel spacer.
			if((job.Tag is int) && ((int)(job.Tag) > 0))
			{
				PlaceHolder folder = (PlaceHolder)((TableCell)e.Item.Cells[0]).FindControl("folder");
				HtmlImage img = new HtmlImage();
				img.Src = "../images/dot.gif";
				img.Width = ((int)(job.Tag)) * 16;
				folder.Controls.Add(img);
			}

			// Jobs in states before Running have their start time blanked.
			if(job.State < Job.JobState.Running)
			{
				Label time = (Label)e.Item.FindControl("lblStartTime");
				if(time != null)
					time.Text = "";
			}
			
			// Make it so you can just click anywhere in the row.
			if(_clientRowClick == null)
			{
				e.Item.Attributes["onclick"] = Page.GetPostBackEventReference(
					((TableCell)e.Item.Cells[0]).FindControl("lblName"),
					NameClickCommand );
			}
			else
			{
				// _JOBID_ in the client script is replaced with the row's job ID.
				e.Item.Attributes["onclick"] = _clientRowClick.Replace("_JOBID_", job.JobID.ToString());
			}

			if(_clientRowDoubleClick != null)
			{
				e.Item.Attributes["ondblclick"] = _clientRowDoubleClick.Replace("_JOBID_", job.JobID.ToString());
			}
			else
			{
				e.Item.Attributes["ondblclick"] = Page.GetPostBackEventReference(
					((TableCell)e.Item.Cells[0]).FindControl("lblName"),
					NameClickCommand );
			}

			e.Item.Attributes.Add("onmouseover", "this.style.backgroundColor='#9e9eb9'");
			e.Item.Attributes.Add("onmouseout", "this.style.backgroundColor='#e5e5ec'");
		}
	}


	/// <summary>
	/// Class for storing data for command events raised on 
	/// the job list.
	/// </summary>
	public class JobListCommandEventArgs
	{
		/// <summary>
		/// Holds the job ID and command for a list event; the Job property fetches the job again on
		/// each access.
		/// </summary>
		ulong _jobID;	
		string _command;

		public JobListCommandEventArgs(ulong jobID,
			string command)
		{
			_jobID = jobID;
			_command = command;
		}

		public ulong JobID
		{
			get
			{
				return _jobID;
			}
		}

		public string Command
		{
			get
			{
				return _command;
			}
		}

		public Job Job
		{
			get
			{
				return Job.GetJob(_jobID);
			}
		}
	}
}
