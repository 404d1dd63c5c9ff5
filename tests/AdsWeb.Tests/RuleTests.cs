using Microsoft.Ads;
using Microsoft.AdsWeb;
using Xunit;

namespace AdsWeb.Tests
{
	// Rules that need no controller.
	public class RuleTests
	{
		[Theory]
		[InlineData(Job.JobState.Running, false)]
		[InlineData(Job.JobState.Complete, false)]
		[InlineData(Job.JobState.CompleteError, true)]
		[InlineData(Job.JobState.Stopped, true)]
		public void IsErrorCountsCompleteErrorAndLaterStates(Job.JobState state, bool expected)
		{
			Job j = new Job();
			j.State = state;
			Assert.Equal(expected, j.IsError());
		}

		[Fact]
		public void MenuRowDividerAndEncodedText()
		{
			Assert.Equal("<tr><td class=\"menu_divider\"></td></tr>\r\n", MenuUtils.GetMenuRow("-", "x.aspx", "main_frame"));
			string row = MenuUtils.GetMenuRow("A<b>", "x.aspx", null);
			Assert.Contains("A&lt;b&gt;", row);
			Assert.Contains("menu_onclick(this, 'x.aspx', null)", row);
		}

		[Fact]
		public void SetsMenuKeepsApostropheInsideQuotedLink()
		{
			SetCollection sets = new SetCollection();
			Set s = new Set();
			s.Name = "O'Neil lab";
			sets.Add(s);
			string menu = Utils.GetSetsMenu("Show", "SetsConfigure.aspx", "SetDetails.aspx?set=_SET_", sets);
			Assert.Contains("menu_onclick(this, 'SetDetails.aspx?set=O%27Neil+lab', 'main_frame')", menu);
			Assert.Contains("menu_onclick(this, 'SetsConfigure.aspx', 'main_frame')", menu);
		}
	}
}
