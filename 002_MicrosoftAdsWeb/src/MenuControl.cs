/*
 * Builds the HTML and inline script hooks for the site's menus and sets up client-side behaviour
 * for grids. MenuUtils returns markup fragments as strings: title rows, plain rows, spacers, and
 * hidden submenu blocks. GetMenu wraps rows between GetSubMenuStart and GetSubMenuEnd. Utils
 * combines these pieces into a set submenu whose rows come from a SetCollection. It also attaches
 * grid event handlers, reads checked grid rows, and checks that script names and return URLs
 * supplied by a request have an expected form.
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

	public class MenuUtils
	{
		public MenuUtils()
		{
		}

		#region

		/// <summary>
		/// One fixed-height grey row placed between menu sections.
		/// </summary>
		public static string GetSpacer()
		{
			return "<tr class=\"menu_spacer\"><td class=\"menu_spacer\" style=\"background-color:#E0E0E4;\"><img src=\"images/dot.gif\" height=9></td></tr>";
		}

	    public static string GetFullMenu(string name, string menu, string[] items, string[] links)
		{
			// Wraps a single flyout row in its own table, 100 pixels wide.
			return "<table cellspacing=\"0\" class=\"menu_table\" width=\"100\">" + GetFullMenuRow(name, menu, items, links) + "</table>";
		}

		public static string GetFullMenuRow(string name, string menu, string[] items, string[] links)
		{
			// The mouse handlers name the submenu by menu, and the hidden submenu is rendered
			// inside the arrow cell of this same row. menu therefore becomes both the handler
			// argument and the submenu's id.
			return 
				"<tr class=\"menu_row\"><td class=\"menu_item_container\">" + 
				"<table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\" class=\"menu_item\" " + 
					"onmouseover=\"submenu_onmouseover(this, '" + menu + "');\"" + 
					"onmouseout=\"submenu_onmouseout(this, '" + menu + "');\">" + 
					"<tr>\t<td style=\"HEIGHT:1px\" colspan=\"4\"></td></tr>" +
					"<tr>\t" + 
					"<td style=\"WIDTH:1px\"></td>\t" + 
					"<td class=\"menu_item_text\">" + name + "</td>\t" +
					"<td style=\"WIDTH:15px\">\t\t<span class=\"menu_submenu_icon\">4</span>" +
					GetMenu(menu,items,links) +
					"\t</td>\t" + 
					"<td style=\"WIDTH:1px\">" +
					"</td></tr><tr>\t" +
					"<td style=\"HEIGHT:1px\" colspan=\"4\">" + 
					"</td></tr></table></td></tr>";
		}

		public static string GetTopLevelMenuOnly(string name, string menu)
		{
			// The same row as GetFullMenuRow but with no submenu inside, so the block named by
			// menu must be rendered elsewhere on the page.
			return 
				"<tr class=\"menu_row\"><td class=\"menu_item_container\">" + 
				"<table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\" class=\"menu_item\" " + 
					"onmouseover=\"submenu_onmouseover(this, '" + menu + "');\"" + 
					"onmouseout=\"submenu_onmouseout(this, '" + menu + "');\">" + 
					"<tr>\t<td style=\"HEIGHT:1px\" colspan=\"4\"></td></tr>" +
					"<tr>\t" + 
					"<td style=\"WIDTH:1px\"></td>\t" + 
					"<td class=\"menu_item_text\">" + name + "</td>\t" +
					"<td style=\"WIDTH:15px\">\t\t<span class=\"menu_submenu_icon\">4</span>" +
					"\t</td>\t" + 
					"<td style=\"WIDTH:1px\">" +
					"</td></tr><tr>\t" +
					"<td style=\"HEIGHT:1px\" colspan=\"4\">" + 
					"</td></tr></table></td></tr>";
		}

		public static string GetTopLevelMenuOnlyStart(string name, string menu)
		{
			// Opens the row and leaves the arrow cell open so a caller can append a submenu and
			// then close it with GetTopLevelMenuOnlyEnd; the two must be used as a pair. Unlike
			// the other rows, its table carries sub=1.
			return 
				"<tr class=\"menu_row\"><td class=\"menu_item_container\">" + 
				"<table width=\"100%\" cellspacing=\"0\" sub=1 cellpadding=\"0\" class=\"menu_item\" " + 
					"onmouseover=\"submenu_onmouseover(this, '" + menu + "');\"" + 
					"onmouseout=\"submenu_onmouseout(this, '" + menu + "');\">" + 
					"<tr>\t<td style=\"HEIGHT:1px\" colspan=\"4\"></td></tr>" +
					"<tr>\t" + 
					"<td style=\"WIDTH:1px\"></td>\t" + 
					"<td class=\"menu_item_text\">" + name + "</td>\t" +
					"<td style=\"WIDTH:15px\">\t\t<span class=\"menu_submenu_icon\">4</span>";
		}

		public static string GetTopLevelMenuOnlyEnd()
		{
					// Closes exactly the cell, row and tables that GetTopLevelMenuOnlyStart left
					// open.
					return
					"\t</td>\t" + 
					"<td style=\"WIDTH:1px\">" +
					"</td></tr><tr>\t" +
					"<td style=\"HEIGHT:1px\" colspan=\"4\">" + 
					"</td></tr></table></td></tr>";
		}

		public static string GetSubMenuStart(string menuname)
		{
			// Starts a hidden container whose id is menuname, the name the row mouse handlers
			// pass. The inner menu_table is left open for rows and is closed by GetSubMenuEnd.
			return 
				"<div class=\"submenu_container\" ID=\"" + menuname + "\" style=\"VISIBILITY: hidden\">" + 				
								"\t\t\t\t\t\t\t\t<table cellspacing=\"0\" cellpadding=\"0\" width=\"115\">" + 
									"\t\t\t\t\t\t\t\t\t<tr>" + 
										"\t\t\t\t\t\t\t\t\t\t<td style=\"HEIGHT:1px\" colspan=\"3\"></td>" + 
									"\t\t\t\t\t\t\t\t\t</tr>" + 
									"\t\t\t\t\t\t\t\t\t<tr>" + 
										"\t\t\t\t\t\t\t\t\t\t<td style=\"WIDTH:1px\"></td>" + 
										"\t\t\t\t\t\t\t\t\t\t<td>" + 
											"\t\t\t\t\t\t\t\t\t\t\t<table cellspacing=\"0\" class=\"menu_table\">\n";
		}

		public static string GetSubMenuEnd()
		{
			return
					"</table>" +
						"\t\t\t\t\t\t\t\t\t\t</td>" + 
						"\t\t\t\t\t\t\t\t\t\t<td style=\"WIDTH:1px\"></td>" + 
					"\t\t\t\t\t\t\t\t\t</tr>" + 
					"\t\t\t\t\t\t\t\t\t<tr>" + 
						"\t\t\t\t\t\t\t\t\t\t<td style=\"HEIGHT:1px\" colspan=\"3\"></td>" + 
					"\t\t\t\t\t\t\t\t\t</tr>" + 
				"\t\t\t\t\t\t\t\t</table>" + 
			"\t\t\t\t\t\t\t</div>\n";
		}

		public static string GetMenu(string menuname, string[] items, string[] links)
		{
			string menu = GetSubMenuStart(menuname);
			// items and links are parallel arrays, so links needs at least as many entries as
			// items.
			for (int i=0; i < items.GetLength(0); i++)
			{
				string link = links[i];
				string target = null;
				// A link written as @target=url names the frame to open in. For
				// "@main_frame=JobList.aspx", idx is 11, target becomes "main_frame" and link
				// becomes "JobList.aspx". Other links get a null target.
				if (link != null && link.StartsWith("@"))
				{
					int idx = link.IndexOf("=");
					target = link.Substring(1, idx - 1);
					link = link.Substring(idx + 1);
				}
				menu += GetMenuRow(items[i], link, target) + "\n";
			}
			menu += GetSubMenuEnd();
			return menu;
		}

		#endregion

		public static string GetTitleRow(string item, string helpurl)
		{
			// Section heading with a help icon. Clicking it opens helpurl in a new window and
			// returns false so the blank href is not followed. item and helpurl are inserted as
			// given.
			return
				"<tr class=\"menu_title_row\" height=16>" +
			"\t\t\t<td>" +
				"\t\t\t\t<table cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">" +
					"\t\t\t\t\t<tr class=\"menu_title_item\">" +
						"\t\t\t\t\t\t<td>" + item + "</td>" + 
						"\t\t\t\t\t\t<td align=\"right\">" + 
							"\t\t\t\t\t\t\t<a href=\" \" onclick=\"window.open('" + helpurl + "'); return false;\">" +
		                    @"<img style=""BORDER-TOP-WIDTH:0px; BORDER-LEFT-WIDTH:0px; BORDER-BOTTOM-WIDTH:0px; VERTICAL-ALIGN:middle; BORDER-RIGHT-WIDTH:0px""" +
									"\t\t\t\t\t\t\t\t\tsrc=\"images/help.gif\" alt=\"Help\" width=\"13\" height=\"13\"> </a>" +
						"\t\t\t\t\t\t</td>" +
					"\t\t\t\t\t</tr>" +
				"\t\t\t\t</table>" +
			"\t\t\t</td>" +
		"\t\t</tr>";
		}

		public static string GetSubTitleRow(string item)
		{
			// Plain heading row without the help link.
			return
				"<tr class=\"menu_sub_title_row\" height=16>" +
			"\t\t\t<td>" +
				"\t\t\t\t<table cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">" +
					"\t\t\t\t\t<tr class=\"menu_sub_title_item\">" +
						"\t\t\t\t\t\t<td>" + item + "</td>" +
					"\t\t\t\t\t</tr>" +
				"\t\t\t\t</table>" +
			"\t\t\t</td>" +
		"\t\t</tr>";
		}

		public static string GetMenuRow(string item, string link, string target)
		{
			string targetparam;
			// A null target becomes the script literal null; any other value is quoted, so
			// "main_frame" gives 'main_frame' and "" gives ''.
			if (target == null)
				targetparam = "null";
			else
				targetparam = "'" + target + "'";

			// The text "-" is reserved for a divider row, and link and target are then ignored.
			if (item == "-")
			{
				return "<tr><td class=\"menu_divider\"></td></tr>\r\n";
			}

			// The item text is HTML-encoded, but link is placed inside a single-quoted script
			// string as given, so callers escape quotes in it themselves.
			return 
					"<tr class=\"menu_row\">" +
						"\t\t\t\t\t\t\t\t\t\t\t<td class=\"menu_item_container\">" +
							"\t\t\t\t\t\t\t\t\t\t\t\t<table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\" class=\"menu_item\" onmouseover=\"menu_onmouseover(this);\"" +
								"\t\t\t\t\t\t\t\t\t\t\t\t\tonmouseout=\"menu_onmouseout(this);\" onclick=\"menu_onclick(this, '" + link + "', " + targetparam + ");\">" +
								"\t\t\t\t\t\t\t\t\t\t\t\t\t<tr>" +
									"\t\t\t\t\t\t\t\t\t\t\t\t\t\t<td style=\"HEIGHT:1px\" colspan=\"4\"></td>" +
								"\t\t\t\t\t\t\t\t\t\t\t\t\t</tr>" +
								"\t\t\t\t\t\t\t\t\t\t\t\t\t<tr>" +
									"\t\t\t\t\t\t\t\t\t\t\t\t\t\t<td style=\"WIDTH:1px\"></td>" +
									 "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t <td class=\"menu_item_text\">" + HttpUtility.HtmlEncode(item) + "</td>" +
									 "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t <td style=\"WIDTH:15px\"></td>" +
									  "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t  <td style=\"WIDTH:1px\"></td>" +
									   "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   </tr>" +
									   "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   <tr>" +
									 "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t <td style=\"HEIGHT:1px\" colspan=\"4\"></td>" +
									 "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t </tr>" +
									 "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t </table>" +
									 "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t </td>" +
									 "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t </tr>\r\n";
		}

	}

	public class Utils
	{
		public Utils()
		{
		}

		public static void InitSingleSelectGrid(DataGrid grid, string menu, string onDoubleClick)
		{
			// A single-select grid gets all the multi-select handlers and differs only by the
			// SingleSelect attribute set afterwards.
			InitMultiSelectGrid(grid, menu, onDoubleClick);

			// Override default Multi Select
			grid.Attributes["SingleSelect"] = "true";
		}

		public static void InitMultiSelectGrid(DataGrid grid, string menu, string onDoubleClick)
		{
			// Registered under one key, so the script tag is emitted once per page however many
			// grids are set up.
			grid.Page.RegisterClientScriptBlock("MultiGrid", @"<script src='js/MultiSelectGrid.js'></script>");
			if ( menu != null)
			{
				// Right-click shows the named popup menu and suppresses the browser menu unless
				// Ctrl is held. With no menu, the browser menu is left alone.
				grid.Attributes["oncontextmenu"] = @"if (!event.ctrlKey){ Grid_displayPopMenu('" + menu + @"');return false;}";
			}
			// Cancelling select events keeps drags across rows from highlighting text.
			grid.Attributes["onselectstart"] = @"event.returnValue = false;";
			grid.Attributes["onselect"] = @"event.returnValue = false;";
			// UniqueID identifies this grid to the key handler.
			grid.Attributes["onkeydown"] = @"Grid_onKeyDown('" + grid.UniqueID + @"');";
			if ( onDoubleClick != null)
			{
				grid.Attributes["ondblclick"] = onDoubleClick;
			}
		}

		public static System.Collections.Specialized.StringCollection GetSelectedItems( DataGrid grid )
		{
			System.Collections.Specialized.StringCollection selections = new System.Collections.Specialized.StringCollection();

			// Every row's first cell must hold a chkBox checkbox and a lblName label. The label
			// texts of checked rows are returned in row order, and an empty grid yields an empty
			// collection.
			foreach( DataGridItem di in grid.Items )
			{
				CheckBox chk = (CheckBox) di.Cells[0].FindControl("chkBox");
				Label lblName = (Label) di.Cells[0].FindControl("lblName");
				if( chk.Checked )
				{
					selections.Add( lblName.Text );
				}
			}

			return selections;
		}

		public static string GetSetsMenu(string name, string linkall, string link, SetCollection _sets)
		{
			System.Text.StringBuilder menu = new System.Text.StringBuilder();
			// The submenu id is name plus "_menu", so "Show" gives "Show_menu". The submenu is
			// written inside the arrow cell that the Start piece leaves open and the End piece
			// closes.
			menu.Append(MenuUtils.GetTopLevelMenuOnlyStart(name, name + "_menu"));
			menu.Append(MenuUtils.GetSubMenuStart(name + "_menu"));
			// When linkall is given, a Show All row and a divider come before the set rows.
			if ( linkall != null )
			{
				menu.Append(MenuUtils.GetMenuRow("Show All", linkall, "main_frame"));
				menu.Append(MenuUtils.GetMenuRow("-", "", "main_frame"));
			}

			foreach ( Set set in _sets )
			{
				// The name goes into a URL and then into a single-quoted script string. UrlEncode
				// turns spaces into + but leaves apostrophes, so they are replaced by %27: "Lab
				// A's" becomes "Lab+A%27s".
				string encodedName = HttpUtility.UrlEncode(set.Name);
				if (encodedName != null)
				{
					encodedName = encodedName.Replace("'", "%27");
				}
				menu.Append(MenuUtils.GetMenuRow(set.Name, link.Replace("_SET_", encodedName), "main_frame"));
			}
			menu.Append(MenuUtils.GetSubMenuEnd());
			menu.Append(MenuUtils.GetTopLevelMenuOnlyEnd());
			return menu.ToString();
		}

        // determine if the Controller interface should be shown
        public static bool IsShowControllerEnabled()
        {
            // A missing setting converts to false. Any value other than true or false, compared
            // without regard to case, throws a FormatException.
            string value = System.Configuration.ConfigurationSettings.AppSettings["ShowController"];
            return System.Convert.ToBoolean(value);
        }

		/// <summary>
		/// Whether script that a request hands over only calls a page function by its name: with the
		/// placeholder as its one quoted argument, or the name alone when there is no placeholder.
		/// </summary>
		public static bool IsScriptCallback(string script, string placeholder)
		{
			// With placeholder "_ID_", "Grid.refresh('_ID_');" matches and so does the same call
			// without the semicolon. Other arguments or extra statements do not match. Escape
			// keeps regex characters in the placeholder literal.
			return script != null && System.Text.RegularExpressions.Regex.IsMatch(script, placeholder == null ? @"^[\w.]*$" :
				@"^[\w.]+\('" + System.Text.RegularExpressions.Regex.Escape(placeholder) + @"'\);?$");
		}

		/// <summary>
		/// Whether a page that a request names to go back to is one of this site's ("/...").
		/// </summary>
		public static bool IsLocalUrl(string url)
		{
			return url != null && url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\");
		}
	}
}
