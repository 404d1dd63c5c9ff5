/*
 * Tests rules that run without a controller store. They check which job states count as errors,
 * how the external-command page runs server-side commands, and how menu rows and the sets menu are
 * built and encoded. Nothing here sets ADS_STORE.
 */
using System;
using System.Xml;
using Microsoft.Ads;
using Microsoft.AdsWeb;
using Xunit;

namespace AdsWeb.Tests
{
	// Rules that need no controller.
	public class RuleTests
	{
		/// <summary>
		/// Running and Complete are not errors; CompleteError and Stopped are.
		/// </summary>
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

		/// <summary>
		/// Builds a lone command element with fixed server-side flags, where only filename,
		/// arguments and timeout vary between cases.
		/// </summary>
		static XmlElement Command(string filename, string arguments, string timeout)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<command runat=\"server\" logoutput=\"1\" wait=\"1\" abortOnError=\"1\" />");
			doc.DocumentElement.SetAttribute("filename", filename);
			doc.DocumentElement.SetAttribute("arguments", arguments);
			doc.DocumentElement.SetAttribute("timeout", timeout);
			return doc.DocumentElement;
		}

		[Fact]
		public void ServerCommandsTakeTheDeviceAsOneArgumentAndDrainTheirOutput()
		{
			RunDeviceExternalCommand page = new RunDeviceExternalCommand();
			// The test program succeeds only if %Device.Name% becomes the single argument "Lab
			// PC", space included, so a true result shows the device name was substituted as one
			// argument.
			Assert.True(page.DoCommandAtServer(Command("test", "%Device.Name% = \"Lab PC\"", "5000"), "Lab PC"));
			// Writes 200000 bytes to standard output; the command must still succeed within its
			// timeout, so its output is read while it runs.
			Assert.True(page.DoCommandAtServer(Command("head", "-c 200000 /dev/zero", "5000"), "PC-01"));
		}

		[Fact]
		public void MenuRowDividerAndEncodedText()
		{
			// "-" produces a divider row.
			Assert.Equal("<tr><td class=\"menu_divider\"></td></tr>\r\n", MenuUtils.GetMenuRow("-", "x.aspx", "main_frame"));
			string row = MenuUtils.GetMenuRow("A<b>", "x.aspx", null);
			// The text is HTML-encoded and the null target is written as JavaScript null.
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
			// The apostrophe is URL-encoded as %27 and the space as +, so the name cannot end the
			// single-quoted link.
			Assert.Contains("menu_onclick(this, 'SetDetails.aspx?set=O%27Neil+lab', 'main_frame')", menu);
			Assert.Contains("menu_onclick(this, 'SetsConfigure.aspx', 'main_frame')", menu);
		}
	}
}
