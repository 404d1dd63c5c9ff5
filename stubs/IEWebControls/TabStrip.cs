// Stand-in for the IE Web Controls' TabStrip and MultiPage (Microsoft.Web.UI.WebControls),
// which no package registry serves. A tab click posts back and selects that tab and the page of
// the MultiPage named by TargetID; the selected index lives in ViewState.
using System;
using System.Collections;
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
	public class TabStrip : WebControl, IPostBackEventHandler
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

		public void RaisePostBackEvent(string eventArgument)
		{
			SelectedIndex = Convert.ToInt32(eventArgument);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			MultiPage target = Target;
			if (target != null)
				target.SelectedIndex = SelectedIndex;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write("<tr>");
			ArrayList tabs = Tabs;
			for (int i = 0; i < tabs.Count; i++)
			{
				string text = System.Web.HttpUtility.HtmlEncode(((Tab)tabs[i]).Text);
				if (i == SelectedIndex)
					writer.Write("<td class=\"tab_selected\" style=\"border:1px solid #808080;border-bottom:none;font-weight:bold;padding:2px 8px\">" + text + "</td>");
				else
					writer.Write("<td class=\"tab\" style=\"border:1px solid #c0c0c0;padding:2px 8px\"><a href=\"" +
						Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()) + "\">" + text + "</a></td>");
			}
			writer.Write("</tr>");
		}
	}

	/// <summary>
	/// One page of a MultiPage.
	/// </summary>
	public class PageView : Control
	{
	}

	/// <summary>
	/// Holds PageView children and renders the selected one.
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
					if (i == SelectedIndex)
						c.RenderControl(writer);
					i++;
				}
			}
		}
	}
}
