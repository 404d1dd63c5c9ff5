/*
 * Shows the standard output and error of one job, chosen by the "id" request value, where -1 means
 * no job has been chosen. On the first request Page_Load loads the job and ShowData fills _stdOut
 * and _stdErr, which GetStdOut and GetError return. When a job has only error output, the error
 * tab is selected. CreateHeaderRow and AddCellToRow are static helpers that build rows of a
 * web-forms Table.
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
	/// Summary description for JobOutput.
	/// </summary>
	public class JobOutput : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Table tblOutput;
		protected Microsoft.Web.UI.WebControls.TabStrip TabStrip1;

		Job _job;
		protected Microsoft.Web.UI.WebControls.MultiPage MultiPage1;
		string _stdOut;
		string _stdErr;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			string strJobID=Request["id"];

			if (strJobID == null)
				throw new Exception("A job ID must be specified.");

			// "-1" is compared as a string before conversion because Convert.ToUInt64 would throw
			// on a negative value.
			if (strJobID == "-1")
			{
				_job = null;
			}
			else 
			{
				_job=Job.GetJob(Convert.ToUInt64(strJobID));
			}
			if (!IsPostBack)
			{
				ShowData();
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

		public void ShowData()
		{
			if (_job == null)
			{
				// With no job chosen, a prompt takes the place of the output and _stdErr stays
				// null.
				_stdOut = "Please select a child job above to show its output.";
				return;
			}
			_stdOut = _job.GetOutput(Job.OutputType.StandardOut);
			_stdErr = _job.GetOutput(Job.OutputType.StandardError);

            // Empty output alongside non-empty error text selects the error tab.
            if (_stdOut == null || _stdOut == "")
            {
                if (!string.IsNullOrEmpty(_stdErr))
                    TabStrip1.SelectedIndex = 1;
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
		/// Adds one header row with the ms-header class, with one cell per column name in the given
		/// order.
		/// </summary>
		public static void CreateHeaderRow(System.Web.UI.WebControls.Table tbl, string[] columns)
		{
			System.Web.UI.WebControls.TableRow tr = new System.Web.UI.WebControls.TableRow();
			tr.CssClass = "ms-header";

			
			System.Web.UI.WebControls.TableCell c;
			for (int i=0;i<columns.Length;i++)
			{
				c = new System.Web.UI.WebControls.TableCell();
				c.Text = columns[i];
				tr.Cells.Add(c);
			}
			
			tbl.Rows.Add(tr);
		}

		/// <summary>
		/// The new cell is returned so that the caller can set further properties on it.
		/// </summary>
		public static System.Web.UI.WebControls.TableCell AddCellToRow(string cellText, ref System.Web.UI.WebControls.TableRow tr)
		{
			System.Web.UI.WebControls.TableCell c;
			c = new System.Web.UI.WebControls.TableCell();
			c.Text = cellText;
			tr.Cells.Add(c);

			return c;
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
