/*
 * Drives the job pages of the running site over HTTP, using SiteTest to fetch pages and post their
 * forms back with chosen fields changed. The tests cover the job list's find and delete filters
 * and the job detail page with its child grid, output frame, error tab and stop and delete
 * buttons. They also cover grid links to jobs, devices and sets. Expected IDs and counts come from
 * the sample store that SiteTest copies in before each test.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Ads;
using Xunit;

namespace AdsWeb.Tests
{
	public class JobSiteTests : SiteTest
	{
		public JobSiteTests(SiteFixture site) : base(site) { }

		// The job IDs that a JobListControl lists, in order.
		static string JobIds(string page)
		{
			// The pattern captures the digits inside each lblName link, so a grid showing jobs 5,
			// 4 and 3 yields "5,4,3".
			return Listed(page, @"lblName""[^>]*>(\d+)</a>");
		}

		[Fact]
		public void FindFiltersAndListsNewestFirst()
		{
			Get("JobList.aspx");
			// Image buttons post as name.x and name.y, so both coordinates are sent to count as a
			// Find click.
			Assert.Equal("5,4,3", JobIds(PostBack("txtDescription", "patch", "lstState", "Complete", "btnFind.x", "1", "btnFind.y", "1")));
			Assert.Equal("2", JobIds(PostBack("txtDescription", "", "lstState", "Any errors", "btnFind.x", "1", "btnFind.y", "1")));
			Get("JobList.aspx");
			// Limiting the search to top-level jobs on a single day leaves only set job 3.
			Assert.Equal("3", JobIds(PostBack("chkToplevelOnly", "on", "lstState", "Any", "DateRange1$lstDateRange", "Range",
				"DateRange1$txtStartTime", "11 Dec 2026", "DateRange1$txtEndTime", "11 Dec 2026", "btnFind.x", "1", "btnFind.y", "1")));
			// The date list is still on Range from the previous post, so an unparsable start date
			// produces the validation message instead of a search.
			Assert.Contains("Please enter the dates", PostBack("DateRange1$txtStartTime", "yesterday", "btnFind.x", "1", "btnFind.y", "1"));
		}

		[Fact]
		public void DeleteFoundJobsLeavesRunningOnes()
		{
			Get("JobList.aspx");
			PostBack("chkToplevelOnly", "on", "lstState", "Any");
			// A bad end date blocks the delete: the message is shown and all eight jobs remain.
			Assert.Contains("Please enter the dates", PostBack("DateRange1$lstDateRange", "Range", "DateRange1$txtEndTime", "someday", "btnDelete.x", "1", "btnDelete.y", "1"));
			Assert.Equal(8, JobCollection.Load("").Count);
			// Puts the range back to Any so the next delete is not blocked by the bad date.
			PostBack("DateRange1$lstDateRange", "Any", "DateRange1$txtEndTime", "");
			string page = PostBack("chkToplevelOnly", "on", "lstState", "Any", "btnDelete.x", "1", "btnDelete.y", "1");
			Assert.Contains("3 jobs deleted.", page);
			// The page reports three deletions, but the stored count falls from eight to three
			// because deleting a job also removes its children; running job 6 stays listed.
			Assert.Equal("6", JobIds(page));
			Assert.Equal(3, JobCollection.Load("").Count);
		}

		[Fact]
		public void SetJobListsChildrenAndTheirOutput()
		{
			string page = Get("JobDetail.aspx?id=3");
			Assert.Equal("4,5", JobIds(page));
			// The children's output panel is not rendered until chkShowChildren is checked.
			Assert.DoesNotContain("id=\"pblOutput\"", page);
			// Naming the checkbox in __EVENTTARGET makes the server handle the post as that
			// control's change event.
			page = PostBack("chkShowChildren", "on", "__EVENTTARGET", "chkShowChildren");
			Assert.Contains("onclick=\"ShowOutput(4);\"", page);
			// ShowOutput(-1) on load means no child is chosen yet; for id -1, joboutput.aspx
			// answers with a prompt to pick a child.
			Assert.Contains("<script>ShowOutput(-1);</script>", page);
			Assert.Contains("PC-02 patched.", Get("joboutput.aspx?id=5"));
			Assert.Contains("Please select a child job", Get("joboutput.aspx?id=-1"));

			Get("JobDetail.aspx?id=6");
			PostBack("level", "rdAllChildren", "__EVENTTARGET", "rdAllChildren");
			// A fresh GET still renders rdAllChildren as checked, so the choice outlives the
			// postback.
			Assert.Matches("<input id=\"rdAllChildren\"[^>]*checked", Get("JobDetail.aspx?id=6"));
		}

		[Fact]
		public void RowsOpenTheJobAndItsTarget()
		{
			Get("JobDetail.aspx?id=3");
			// Posting a row's lblName link opens that child's detail page, here job 5.
			Assert.Contains("<td id=\"jobState\">Complete</td>", PostBack("__EVENTTARGET", "JobListControl1$JobGrid$ctl02$lblName"));
			Assert.EndsWith("JobDetail.aspx?id=5", PageUrl.ToString());
			Get("JobDetail.aspx?id=3");
			PostBack("__EVENTTARGET", "JobListControl1$JobGrid$ctl01$lnkTarget");
			Assert.EndsWith("DeviceDetails.aspx?device=PC-01", PageUrl.ToString());
			Get("JobList.aspx");
			PostBack("txtDescription", "Patch", "btnFind.x", "1", "btnFind.y", "1");
			// On JobList.aspx the grid's parent control is JobListControl, not JobListControl1, so
			// the control path differs from the detail page.
			PostBack("__EVENTTARGET", "JobListControl$JobGrid$ctl03$lnkTarget");
			Assert.EndsWith("SetDetails.aspx?set=Lab", PageUrl.ToString());
		}

		[Fact]
		public void FailedJobShowsItsErrorTab()
		{
			string page = Get("JobDetail.aspx?id=2");
			Assert.Contains("Image copy failed: disk full", page);
			// For failed job 2 the output tab is hidden and the error tab is shown; the hidden
			// TabStrip1 value of 1 selects the error tab.
			Assert.Matches("<div id=\"MultiPage1_0\" style=\"display:none\">\\s*<pre id=\"stdout\"></pre>", page);
			Assert.Contains("<div id=\"MultiPage1_1\">", page);
			Assert.Contains("value=\"1\"", Regex.Match(page, "<input type=\"hidden\" name=\"TabStrip1\"[^>]*>").Value);
			// Job 1 has no error, so its output tab is shown.
			Assert.Contains("<div id=\"MultiPage1_0\">", Get("JobDetail.aspx?id=1"));
		}

		[Fact]
		public void StopAndDelete()
		{
			string page = Get("JobDetail.aspx?id=6");
			// The Stop button is offered only while the job runs and is gone after stopping.
			Assert.Contains("alt=\"Stop\"", page);
			page = PostBack("btnStop.x", "1", "btnStop.y", "1");
			Assert.Contains("<td id=\"jobState\">Stopped</td>", page);
			Assert.DoesNotContain("alt=\"Stop\"", page);

			Get("JobDetail.aspx?id=3");
			Assert.Contains("running_jobs", PostBack("btnDelete.x", "1", "btnDelete.y", "1"));
			// Deleting set job 3 also removed child job 4.
			Assert.Throws<Exception>(() => Job.GetJob(4));
		}

		[Fact]
		public void MissingJobIdIsAnError()
		{
			// Calls Http directly, because Get asserts success and would fail the test before this
			// check.
			Assert.False(Http.GetAsync("JobDetail.aspx").Result.IsSuccessStatusCode);
		}
	}
}
