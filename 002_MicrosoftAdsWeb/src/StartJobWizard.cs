/*
 * Starts jobs on devices and sets named in the comma-separated "devices" and "sets" request
 * values. Page_Load parses both lists on every request into the devices and sets fields and shows
 * one row per name in the targets table. It binds the job template grid only on the first request.
 * The execute button then picks a branch by the selected MultiPage index, checks that branch's
 * input and reports problems through the validator. It then runs the job on each device and then
 * each set, rebuilding the table with a job link or error per target and summary rows. The execute
 * handlers read the fields Page_Load fills, so they depend on Load running before the click event.
 */
namespace Microsoft.AdsWeb
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using Microsoft.Ads;
	using Microsoft.Web.UI.WebControls;
	using System.Collections.Specialized;

	public class StartJobWizard : System.Web.UI.Page
	{
		/// <summary>
		/// Runs on postbacks too, because devices and sets are plain fields that are lost between
		/// requests and the click handlers need them.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			devices = Request["devices"];
			sets = Request["sets"];
			
			// A missing request value becomes empty so the Trim calls and comparisons below never
			// see null.
			if(devices == null)
			{
				devices = "";
			}
			
			if(sets == null)
			{
				sets = "";
			}
			
			sets = sets.Trim();
			devices = devices.Trim();
			
			// At least one list must be non-empty; a value of only spaces counts as empty after
			// trimming.
			if(sets == "" && devices == "")
			{
				throw new Exception("A target list of devices or sets must be specified.");
			}
			
			if(devices != "")
			{
				// Split keeps empty entries and does not trim them, so "a,,b" gives three rows,
				// the middle one with an empty name, and " b" keeps its space.
				foreach(string d in devices.Split(','))
				{
					this.AddDevice("images\\device_small.gif", d, "");
				}
			}
			
			if(sets != "")
			{
				foreach(string s in sets.Split(','))
				{
					this.AddDevice("images\\set_small.gif", s, "");
				}
			}
			
			Utils.InitSingleSelectGrid(Grid, null , null);
			
			// Binding only on the first request lets the grid keep the row chosen before the
			// postback, which DoTemplate reads.
			if(!IsPostBack)
			{
				Grid.DataSource = JobTemplateCollection.Load();
				Grid.DataBind();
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
			this.Grid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.Grid_ItemDataBound);
			this.btnExecute.Click += new ImageClickEventHandler(this.btnExecute_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnExecute_Click(object sender, ImageClickEventArgs e)
		{
			// The index follows the tab order: 0 template, 1 command, 2 sequence, 3 internal; any
			// other index does nothing.
			switch(MultiPage1.SelectedIndex)
			{
				case 0:
				{
					this.DoTemplate();
					break;
				}
				case 1:
				{
					this.DoCommand();
					break;
				}
				case 2:
				{
					this.DoSequence();
					break;
				}
				case 3:
				{
					this.DoInternal();
					break;
				}
			}
		}

		private void DoTemplate()
		{
			// Only the first selected key is used to look up the template.
			StringCollection arr = Utils.GetSelectedItems(Grid);
			
			if(arr.Count == 0)
			{
				this.ShowError("A template must be specified.");
				return;
			}
			
			JobTemplate t = JobTemplate.GetJobTemplate(arr[0]);
						
			if(t == null)
			{
				throw new Exception("Unable to set job template.");
			}
			
			// Removes the preview rows added by Page_Load so the table ends with exactly one
			// result row per target plus the summary rows.
			this.tblTargets.Rows.Clear();
			
			int intErrors = 0;
			int intOK = 0;
			
			long intJobID;
			long intSetJobID;
			if(devices != "")
			{
				foreach(string name in devices.Split(','))
				{
					Device d = Device.GetDevice(name);
					
					try
					{
						// A failure is caught per target, counted and shown in red, and the loop
						// goes on, so one bad name does not stop the rest.
						intJobID = t.Execute(name, JobTemplate.TargetTypeValue.Devices);
						this.AddDevice("images\\device_small.gif", name, " - <a target='_blank' href='JobDetail.aspx?id=" + intJobID.ToString() + "'>Job " + intJobID.ToString() + "</a> started.");
						intOK++;
					}
					catch(Exception ex)
					{
						intErrors++;
						this.AddDevice("images\\device_small.gif", name, "<font style='color: red'> - Error: " + ex.Message + "</font>");
					}
				}
			}
			
			if(sets != "")
			{
				foreach(string name in sets.Split(','))
				{
					Set s = Set.GetSet(name);
					
					try
					{
						intSetJobID = t.Execute(name, JobTemplate.TargetTypeValue.Sets);
						this.AddDevice("images\\set_small.gif", name, " - <a target='_blank' href='JobDetail.aspx?id=" + intSetJobID.ToString() + "'>Job " + intSetJobID.ToString() + "</a> started.");
						intOK++;
					}
					catch(Exception ex)
					{
						intErrors++;
						this.AddDevice("images\\set_small.gif", name, "<font style='color: red'> - Error: " + ex.Message + "</font>");
					}
				}
			}
			
			// Both summary rows can appear; for example, three devices and one set with one
			// failure give a red row for 1 and a green row for 3.
			if(intErrors > 0)
			{
				this.AddDevice("images\\red_cross.gif", "", "<font style='color: red'> " + intErrors.ToString() + " Jobs where NOT Submitted.</font>");
			}
			
			if(intOK > 0)
			{
				this.AddDevice("images\\green_tick.gif", "", " - " + intOK.ToString() + " Jobs Submitted Successfully.");
			}
		}
		
		private void DoSequence()
		{
			if(txtseqFileName.Text == "")
			{
				this.ShowError("A sequence file must be specified.");
				return;
			}
			
			// The sequence tab passes its file name as the command, together with the two check
			// box values.
			this.Execute(txtseqDescription.Text, txtseqFileName.Text, txtseqArguments.Text, chkcmdSendToDevice.Checked, chkcmdWillReboot.Checked);
		}
		
		private void DoCommand()
		{
			if(txtcmdScript.Text == "")
			{
				this.ShowError("A script must be specified.");
				return;
			}
			
			// The command tab always passes false for both flags.
			this.Execute(txtcmdDescription.Text, txtcmdScript.Text, txtcmdParameters.Text, false, false);
		}
		
		private void DoInternal()
		{
			// SelectedItem is null when nothing in the list is chosen.
			if(lstinternal.SelectedItem == null)
			{
				this.ShowError("Please select an internal command first.");
				return;
			}
			
			this.Execute(txtinternalDescription.Text, lstinternal.SelectedItem.Value, txtinternalArguments.Text, false, false);
		}
		
		/// <summary>
		/// Shared by the command, sequence and internal tabs; it follows the same pattern as
		/// DoTemplate, but each Device or Set starts its own job with the given command and
		/// arguments.
		/// </summary>
		private void Execute(string description, string cmd, string args, bool bSendToDevice, bool bWillReboot)
		{
			this.tblTargets.Rows.Clear();
			
			int intErrors = 0;
			int intOK = 0;
			if(devices != "")
			{
				foreach(string name in devices.Split(','))
				{
					Device d = Device.GetDevice(name);
					try
					{
						long jobID = d.Execute(description, cmd, args, bSendToDevice, bWillReboot);
						this.AddDevice("images\\device_small.gif", name, " - <a target='_blank' href='JobDetail.aspx?id=" + jobID.ToString() + "'>Job " + jobID.ToString() + "</a> started.");
						intOK++;
					}
					catch(Exception ex)
					{
						intErrors++;
						this.AddDevice("images\\device_small.gif", name, "<font style='color: red'> - Error: " + ex.Message + "</font>");
					}
				}
			}
			
			if(sets != "")
			{
				foreach(string name in sets.Split(','))
				{
					Set s = Set.GetSet(name);
					try
					{
						long jobID = s.Execute(description, cmd, args, bSendToDevice, bWillReboot);
						this.AddDevice("images\\set_small.gif", name, " - <a target='_blank' href='JobDetail.aspx?id=" + jobID.ToString() + "'>Job " + jobID.ToString() + "</a> started.");
						intOK++;
					}
					catch(Exception ex)
					{
						intErrors++;
						this.AddDevice("images\\set_small.gif", name, "<font style='color: red'> - Error: " + ex.Message + "</font>");
					}
				}
			}
			
			if(intErrors > 0)
			{
				this.AddDevice("images\\red_cross.gif", "", "<font style='color: red'> " + intErrors.ToString() + " Jobs where NOT Submitted.</font>");
			}
			
			if(intOK > 0)
			{
				this.AddDevice("images\\green_tick.gif", "", " - " + intOK.ToString() + " Jobs Submitted Successfully.");
			}
		}
		
		private void AddDevice(string imgURL, string name, string message)
		{
			// table row								
			System.Web.UI.WebControls.TableRow tableRow = new System.Web.UI.WebControls.TableRow();
			
			// table cells
			System.Web.UI.WebControls.TableCell tableCell;
			
			// name
			tableCell = new System.Web.UI.WebControls.TableCell();
			// Only the name is HTML-encoded; the message is inserted as it stands, so callers can
			// pass link and colour markup.
			tableCell.Text = "<img src='" + imgURL + "'>&nbsp;" + HttpUtility.HtmlEncode(name) + "&nbsp;&nbsp;" + message;
			tableRow.Cells.Add(tableCell);
			
			// add Row			
			tblTargets.Rows.Add(tableRow);
		}
		
		/// <summary>
		/// Setting IsValid to false makes the validator display the text on the page in place of
		/// the results.
		/// </summary>
		private void ShowError(string s)
		{
			CustomValidator1.Text = s;
			CustomValidator1.IsValid = false;
		}

		protected TabStrip TabStrip1;
		protected System.Web.UI.WebControls.ImageButton btnExecute;
		protected System.Web.UI.WebControls.Table tblTargets;

		protected MultiPage MultiPage1;

		protected RequiredFieldValidator RequiredFieldValidator1;
		protected CustomValidator CustomValidator1;
		protected System.Web.UI.WebControls.DataGrid Grid;
		protected System.Web.UI.WebControls.TextBox txtcmdDescription;
		protected System.Web.UI.WebControls.TextBox txtcmdScript;
		protected System.Web.UI.WebControls.TextBox txtcmdParameters;
		protected System.Web.UI.WebControls.CheckBox chkcmdSendToDevice;
		protected System.Web.UI.WebControls.CheckBox chkcmdWillReboot;
		protected System.Web.UI.WebControls.TextBox txtseqDescription;
		protected System.Web.UI.WebControls.TextBox txtseqFileName;
		protected System.Web.UI.WebControls.TextBox txtseqArguments;
		protected System.Web.UI.WebControls.TextBox txtinternalDescription;
		protected System.Web.UI.WebControls.TextBox txtinternalArguments;
		protected System.Web.UI.WebControls.DropDownList lstinternal;
		
		/// <summary>
		/// Holds the trimmed raw list from the request, rebuilt each time Page_Load runs.
		/// </summary>
		private string devices;
		protected System.Web.UI.WebControls.TextBox txtTemplateName;
		private string sets;
		
		/// <summary>
		/// Gives each row its index and a click handler that passes the grid's UniqueID and the
		/// row's ClientID to Grid_onSingleClick.
		/// </summary>
		private void Grid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case System.Web.UI.WebControls.ListItemType.Item:
				case System.Web.UI.WebControls.ListItemType.AlternatingItem:
				case System.Web.UI.WebControls.ListItemType.SelectedItem:
				case System.Web.UI.WebControls.ListItemType.EditItem:
				case System.Web.UI.WebControls.ListItemType.Separator:
					// add onclick handlers
					e.Item.Attributes["itemIndex"] = e.Item.ItemIndex.ToString();
					e.Item.Attributes["onclick"] = "Grid_onSingleClick('" + Grid.UniqueID + "', '" + e.Item.ClientID + "');";
					break;
			}
		}
	}
}
