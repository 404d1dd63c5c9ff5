/*
 * Provides a date-range picker whose dropdown index maps one-to-one to DateRangeValue. Choosing a
 * preset sets Selection, which fills the start box and clears the end box. Values assigned before
 * the first render are held in fields and copied into the boxes on the initial load.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DateTime = System.DateTime;

namespace Microsoft.AdsWeb.Controls
{
	public class DateRangeControl : System.Web.UI.UserControl
	{
		/// <summary>
		/// Member order must match the dropdown items, because Page_Load indexes the items with
		/// this value and the change handler casts SelectedIndex back to it.
		/// </summary>
		public enum DateRangeValue : int
		{
			Any,
			LastDay,
			LastTwoDays,
			LastWeek,
			LastMonth,
			Range
		}

		protected System.Web.UI.WebControls.DropDownList lstDateRange;
		protected System.Web.UI.WebControls.TextBox txtStartTime;
		protected System.Web.UI.WebControls.TextBox txtEndTime;
		
		private DateRangeValue _selection = DateRangeValue.Any;

		private string _start;
		private string _end;

		private void Page_Load(object sender, System.EventArgs e)
		{
			lstDateRange.Attributes["onchange"] = "OnDateChange('" + this.ClientID + "');";

			if(!IsPostBack)
			{
				lstDateRange.Items[(int)_selection].Selected = true;

				txtStartTime.Text = _start;
				txtEndTime.Text = _end;
			}
		}

		public DateRangeValue Selection
		{
			get
			{
				return _selection;
			}

			set
			{
				_selection = value;
				
				DateTime now = DateTime.Now;
				
				switch(_selection)
				{
					case  DateRangeValue.Any:
						txtStartTime.Text = "";
						txtEndTime.Text = "";
						break;

					case DateRangeValue.LastDay:
						StartDate = now - new System.TimeSpan(24, 0, 0);
						txtEndTime.Text = "";
						break;

					case DateRangeValue.LastTwoDays:
						StartDate = now - new System.TimeSpan(2*24, 0, 0);
						txtEndTime.Text = "";
						break;

					case DateRangeValue.LastWeek:
						StartDate = now - new System.TimeSpan(7*24, 0, 0);
						txtEndTime.Text = "";
						break;

					case DateRangeValue.LastMonth:
						// A month is taken as 31 days. Range has no case, so its boxes keep
						// whatever the user typed.
						StartDate = now - new System.TimeSpan(31*24, 0, 0);
						txtEndTime.Text = "";
						break;
				}
			}
		}


		public DateTime StartDate
		{
			get
			{
				// Empty text gives a zero-tick DateTime. Any other text goes through
				// DateTime.Parse, which throws if it cannot be parsed.
				if(txtStartTime.Text == "")
					return new DateTime(0);		// Equiv of null.

				return DateTime.Parse(txtStartTime.Text);
			}

			set
			{
				// The "d MMM yyyy" format drops the time of day. The text is also kept in _start
				// so Page_Load can restore it on the first render.
				_start = txtStartTime.Text = value.ToString("d MMM yyyy");
			}
		}

		public DateTime EndDate
		{
			get
			{
				if(txtEndTime.Text == "")
					return new DateTime(0);		// Equiv of null.

				return DateTime.Parse(txtEndTime.Text);
			}
			set
			{
				_end = txtEndTime.Text = value.ToString("d MMM yyyy");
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
			this.lstDateRange.SelectedIndexChanged += new System.EventHandler(this.lstDateRange_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void lstDateRange_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Selection = (DateRangeValue)lstDateRange.SelectedIndex;
		}
	}
}
