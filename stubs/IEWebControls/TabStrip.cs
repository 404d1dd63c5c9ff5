// Stand-in for the IE Web Controls' TabStrip and MultiPage (Microsoft.Web.UI.WebControls),
// which no package registry serves. A tab click selects that tab and shows the page of the
// MultiPage named by TargetID in the browser; the selected index comes back with the next postback
// (a hidden field) and lives in ViewState.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Web.UI.WebControls
{
	/// <summary>
	/// One tab of a TabStrip.
	/// </summary>
	public class Tab : Control
	{
		private string _text;

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
	}

	/// <summary>
	/// A row of tabs; its children are Tab controls.
	/// </summary>
	[ParseChildren(false)]
	public class TabStrip : WebControl, IPostBackDataHandler
	{
		public TabStrip() : base(HtmlTextWriterTag.Table)
		{
		}

		/// <summary>
		/// The ID of the MultiPage whose page follows the selected tab.
		/// </summary>
		public string TargetID
		{
			get { return (string)ViewState["TargetID"]; }
			set { ViewState["TargetID"] = value; }
		}

		public int SelectedIndex
		{
			get { object o = ViewState["SelectedIndex"]; return o == null ? 0 : (int)o; }
			set
			{
				ViewState["SelectedIndex"] = value;
				MultiPage target = Target;
				if (target != null)
					target.SelectedIndex = value;
			}
		}

		private MultiPage Target
		{
			get { return TargetID == null || NamingContainer == null ? null : NamingContainer.FindControl(TargetID) as MultiPage; }
		}

		private ArrayList Tabs
		{
			get
			{
				ArrayList tabs = new ArrayList();
				foreach (Control c in Controls)
					if (c is Tab)
						tabs.Add(c);
				return tabs;
			}
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			int index;
			if (int.TryParse(postCollection[postDataKey], out index))
				SelectedIndex = index;
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			MultiPage target = Target;
			if (target != null)
				target.SelectedIndex = SelectedIndex;
			Page.ClientScript.RegisterClientScriptBlock(typeof(TabStrip), "select",
				"function TabStrip_select(strip, pages, index, count) { document.getElementById(strip + '_index').value = index; " +
				"for (var i = 0; i < count; i++) { document.getElementById(strip + '_' + i).style.fontWeight = i == index ? 'bold' : 'normal'; " +
				"var p = document.getElementById(pages + '_' + i); if (p) p.style.display = i == index ? '' : 'none'; } }", true);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			MultiPage target = Target;
			string pages = target == null ? "" : target.ClientID;
			writer.Write("<tr>");
			ArrayList tabs = Tabs;
			for (int i = 0; i < tabs.Count; i++)
			{
				writer.Write("<td id=\"" + ClientID + "_" + i + "\" style=\"border:1px solid #808080;padding:2px 8px;cursor:pointer;font-weight:" +
					(i == SelectedIndex ? "bold" : "normal") + "\" onclick=\"TabStrip_select('" + ClientID + "', '" + pages + "', " + i + ", " + tabs.Count + ");\">" +
					System.Web.HttpUtility.HtmlEncode(((Tab)tabs[i]).Text) + "</td>");
			}
			writer.Write("</tr>");
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" id=\"" + ClientID + "_index\" value=\"" + SelectedIndex + "\">");
			base.Render(writer);
		}
	}

	/// <summary>
	/// One page of a MultiPage.
	/// </summary>
	public class PageView : Control
	{
	}

	/// <summary>
	/// Holds PageView children; all are rendered, only the selected one shown.
	/// </summary>
	[ParseChildren(false)]
	public class MultiPage : Control
	{
		public int SelectedIndex
		{
			get { object o = ViewState["SelectedIndex"]; return o == null ? 0 : (int)o; }
			set { ViewState["SelectedIndex"] = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			int i = 0;
			foreach (Control c in Controls)
			{
				if (c is PageView)
				{
					writer.Write("<div id=\"" + ClientID + "_" + i + "\"" + (i == SelectedIndex ? "" : " style=\"display:none\"") + ">");
					c.RenderControl(writer);
					writer.Write("</div>");
					i++;
				}
			}
		}
	}
}
