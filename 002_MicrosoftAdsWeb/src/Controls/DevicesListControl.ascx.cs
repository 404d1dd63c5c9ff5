using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Specialized;
using System.Xml;
using System.Diagnostics;
using Microsoft.Ads;

namespace Microsoft.AdsWeb.Controls
{
	/// <summary>
	/// Shows devices in a multi-select grid with row clicks, a double-click action and a popup
	/// command menu.
	/// </summary>
	public class DevicesListControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.DataGrid DeviceGrid;

		/// <summary>
		/// Delegate for the ItemCommand Event.  The DeviceListCommandEventArgs class
		/// contains the particular data.
		/// </summary>
		/// 
		public delegate void DeviceListCommandEventHandler(object sender, DeviceListCommandEventArgs e);
		
		/// <summary>
		/// The event raised when the user selects a command on the list.
		/// </summary>
		/// 
		public event DeviceListCommandEventHandler ItemCommand;


		private string _doubleClickCommand;

		protected System.Web.UI.WebControls.Panel DevicePanel;


		protected virtual void OnItemCommand(DeviceListCommandEventArgs e)
		{
			if (ItemCommand != null)
			{
				ItemCommand(this, e);
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on every load, including postbacks, so the grid's client behaviour is set up
			// each time.
			Utils.InitMultiSelectGrid(DeviceGrid, "menu", DoubleClickCommand);
		}

		public string GridUniqueID
		{
			get
			{
				return DeviceGrid.UniqueID;
			}
		}

		public object DataSource
		{
			get
			{
				return DeviceGrid.DataSource;
			}

			set
			{
				DeviceGrid.DataSource = value;
			}
		}

		public string DataKeyField 
		{
			get
			{
				return DeviceGrid.DataKeyField;
			}

			set
			{
				DeviceGrid.DataKeyField = value;
			}
		}

		public override void DataBind()
		{
			DeviceGrid.DataBind();
		}

		/// <summary>
		/// Defaults to opening properties for the selected device when no command was set.
		/// </summary>
		public string DoubleClickCommand
		{
			get
			{
				if(_doubleClickCommand == null)
					return "onProperties('" +DeviceGrid.UniqueID + "');";
				else
					return _doubleClickCommand;
			}

			set
			{
				_doubleClickCommand = value;
			}
		}

		/// <summary>
		/// The height to give the device list.
		/// </summary>
		public Unit Height
		{
			get
			{
				return DevicePanel.Height;
			}

			set
			{
				DevicePanel.Height = value;
			}
		}

		/// <summary>
		/// The width to give the device list.
		/// </summary>
		public Unit Width
		{
			get
			{
				return DevicePanel.Width;
			}

			set
			{
				DevicePanel.Width = value;
			}
		}

		/// <summary>
		/// The device list's selected devices.
		/// </summary>
		public StringCollection SelectedDevices
		{
			// Builds the list from the checked row checkboxes on each call; the device name is
			// read from the row's label, where it is HTML-encoded, not from DataKeys.
			get
			{
				StringCollection result = new StringCollection();

				// Iterate through the Grid's rows and check the check
				// boxes.
				//
				foreach(DataGridItem row in DeviceGrid.Items)
				{
					CheckBox checkbox =
						(CheckBox)((TableCell)row.Cells[0]).FindControl("chkBox");
					
					Label lblname =
						(Label)((TableCell)row.Cells[0]).FindControl("lblName");

					if(checkbox.Checked)
					{
						result.Add(HttpUtility.HtmlDecode(lblname.Text));
					}
				}
				
				return result;
			}
		}

		/// <summary>
		/// Writes the popup menu straight to the response, so it must be called while the page is
		/// rendering where the markup belongs.
		/// </summary>
		public void GetPopupMenu()
		{
			Response.Write("<table cellspacing=\"0\" class=\"main_menu_table\">\r\n");
			
			Response.Write(MenuUtils.GetMenuRow("Take Control",
				"javascript:onTakeControl(\\'" +DeviceGrid.UniqueID+ "\\');",
				"main_frame"));
			
			Response.Write(MenuUtils.GetMenuRow("Release Control",
				"javascript:onReleaseControl(\\'" +DeviceGrid.UniqueID+ "\\');", "main_frame"));

			Response.Write(MenuUtils.GetMenuRow("Run Job",
				"javascript:onRunJob(\\'" +DeviceGrid.UniqueID+ "\\');", "main_frame"));

			GetAllTasksMenu();

			SetCollection sets = SetCollection.Load();
			
			// Each set's menu item substitutes its name for _SET_ in the script.
			Response.Write(Utils.GetSetsMenu("Add To Set", null, "javascript:onAddToSet(\\'" + DeviceGrid.UniqueID + "\\',\\'_SET_\\')",
			  sets));				
				
			// A row titled "-" is used as a menu separator.
			Response.Write(MenuUtils.GetMenuRow("-", "", "main_frame"));

			Response.Write(MenuUtils.GetMenuRow("Properties",
				"javascript:onProperties(\\'" +DeviceGrid.UniqueID+ "\\');", "main_frame"));

			Response.Write("</table>");
		}

		/// <summary>
		/// Command names come from DeviceCommands.xml next to the page; if loading fails the error
		/// is logged and the submenu is still closed so the markup stays balanced.
		/// </summary>
		public void GetAllTasksMenu()
		{
			Response.Write(MenuUtils.GetTopLevelMenuOnlyStart("All Tasks", "all_tasks_menu"));
			Response.Write(MenuUtils.GetSubMenuStart("all_tasks_menu"));

			try
			{
				// Pick up the command names to populate the menu from the
				// DeviceCommands.xml file.
				//
				XmlDocument document = new XmlDocument();
				// Turning off the resolver stops the document from fetching external entities or
				// DTDs while loading.
				document.XmlResolver = null;
				document.Load(Request.MapPath("DeviceCommands.xml"));

				XmlNodeList commands = document.SelectNodes("deviceCommands/command");
				foreach(XmlElement command in commands)
				{
					string cmd = command.GetAttribute("name");
					Response.Write(MenuUtils.GetMenuRow(cmd,
						"javascript:onExternalCommand(\\'" +DeviceGrid.UniqueID+ "\\', \\'"
						+HttpUtility.UrlEncode(cmd)+ "\\');", "main_frame"));

				}
			}
			catch(Exception e)
			{
				EventLog.WriteEntry("AdsWeb", "Error loading DeviceCommands.XML: "
					+e.ToString());
			}

			Response.Write(MenuUtils.GetSubMenuEnd());
			Response.Write(MenuUtils.GetTopLevelMenuOnlyEnd());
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
			this.DeviceGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DeviceGrid_ItemCommand);
			this.DeviceGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DeviceGrid_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void DeviceGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// DataKeys holds device names, so DataKeyField must be set to the name field before
			// binding.
			string name = (string)DeviceGrid.DataKeys[e.Item.ItemIndex];

			// Special case the properties command to go to the
			// DeviceDetails page.
			//
			if(e.CommandName == "Properties")
			{
				// Properties is handled here by redirecting and is never raised to ItemCommand
				// listeners.
				Response.Redirect("DeviceDetails.aspx?device=" + HttpUtility.UrlEncode(name));
			}
			else
			{
				OnItemCommand(new DeviceListCommandEventArgs(name, e.CommandName));
			}
		}
		

		private void DeviceGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			ListItemType itemType = e.Item.ItemType;

			switch (itemType)
			{
				case ListItemType.Header:
				case ListItemType.Footer:
				case ListItemType.Separator:
					return;
			}

			Device d = (Device)e.Item.DataItem ;

			System.DateTime t = d.LastDiscoveryTime;

			// Devices never discovered have a zero-tick time, shown as blank instead of a minimum
			// date.
			if(t.Ticks == 0) // No discovery time.
			{
				Label lbl = (Label)e.Item.FindControl("lblTime");
				lbl.Text = "";
			}

			// Make it so you can just click anywhere in the row.
			e.Item.Attributes["itemIndex"] = "" + e.Item.ItemIndex;

			e.Item.Attributes["onclick"] = "Grid_onClick('" +DeviceGrid.UniqueID+
				"', '" + e.Item.ClientID +"');";
		}
	}


	/// <summary>
	/// Class for storing data for command events raised on 
	/// the device list.
	/// </summary>
	public class DeviceListCommandEventArgs
	{
		/// <summary>
		/// Holds the device name and command for a list event; the Device property looks the device
		/// up again on each access.
		/// </summary>
		string _deviceName;	
		string _command;

		public DeviceListCommandEventArgs(string deviceName,
			string command)
		{
			_deviceName = deviceName;
			_command = command;
		}

		public string DeviceName
		{
			get
			{
				return _deviceName;
			}
		}

		public string Command
		{
			get
			{
				return _command;
			}
		}

		public Device Device
		{
			get
			{
				return Device.GetDevice(_deviceName);
			}
		}
	}
}
