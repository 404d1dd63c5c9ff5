/*
 * Requests the start page, the running-jobs page and the poller, then checks their HTML. The store
 * is edited between requests to move jobs along. The AdsWebCache controller variable carries
 * per-command estimates into the progress bars, and the running-jobs page writes an ended job's
 * recorded time back into it.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using Microsoft.Ads;
using Xunit;

namespace AdsWeb.Tests
{
	public class HomeSiteTests : SiteTest
	{
		public HomeSiteTests(SiteFixture site) : base(site) { }

		[Fact]
		public void StartPageShowsMenuWithSetsAndHome()
		{
			Set.Create("Kiosks", "");
			string page = Get("default.aspx");
			Assert.Contains("src=\"HomePage.aspx\"", page);
			int byset = page.IndexOf("Show By Set");
			Assert.True(byset > 0);
			foreach (string set in new[] { "Lab", "Servers", "Kiosks" })
				Assert.True(page.IndexOf("'SetDeviceList.aspx?set=" + set + "', 'main_frame'", byset) > byset, set);
			Assert.Contains("src=\"JobList.aspx\"", Get("default.aspx?frame=JobList.aspx"));
			Assert.Contains("running_jobs", Get("HomePage.aspx"));
			Assert.Contains("window.parent.setJobHash(10,6,1)", Get("poller.aspx"));
		}

		[Fact]
		public void RunningJobsExpandASetJob()
		{
			string page = Get("RunningJobs.aspx");
			Assert.Contains("jobdetail.aspx?id=6", page);
			Assert.Contains("onExpand('Lab')", page);
			Assert.DoesNotContain("devicedetails.aspx?device=PC-01", page);

			// Posting the set name between bars expands that set's job into per-device rows.
			page = PostBack("expand", "|Lab|");
			Assert.Contains("images/minus.gif", page);
			Assert.Contains("devicedetails.aspx?device=PC-01", page);
			Assert.Contains("jobdetail.aspx?id=8", page);
			// A plain GET afterwards still shows the expansion.
			Assert.Contains("devicedetails.aspx?device=PC-01", Get("RunningJobs.aspx"));
		}

		[Fact]
		public void RunningJobsSkipsAJobDeletedSince()
		{
			Assert.Contains("jobdetail.aspx?id=6", Get("RunningJobs.aspx"));
			Job.GetJob(6).Delete();
			Get("RunningJobs.aspx");
			// The assert is made on the second request after the delete.
			Assert.Contains("There are no jobs running.", Get("RunningJobs.aspx"));
		}

		[Fact]
		public void ProgressBarsFollowTheEstimates()
		{
			// These estimates include "100,100" for half.cmd, the command of the job started
			// below.
			ServiceVariable.Create(AdsSystem.ControllerService, "AdsWebCache", "<adsWeb><job command=\"inventory.cmd\">0</job><job command=\"half.cmd\">100,100</job></adsWeb>", false);
			Assert.Contains("jobdetail.aspx?id=6", Get("RunningJobs.aspx"));
			ulong id = (ulong)Set.GetSet("Lab").Execute("Half", "half.cmd", "", false, false);
			// The job's start time is moved 50 seconds back, and the test expects a bar width of
			// 25 to 29%.
			StoreTest.Edit(Site.Store, "//Jobs[@JobID='" + id + "']", "StartTime", System.Management.ManagementDateTimeConverter.ToDmtfDateTime(System.DateTime.Now.AddSeconds(-50)));
			Assert.Matches("WIDTH: 2[5-9]%", Get("RunningJobs.aspx"));
		}

		[Fact]
		public void LargeFormPostIsServed()
		{
			// A form body of 20000 characters must still get a success status.
			HttpResponseMessage r = Http.PostAsync("help.aspx", new StringContent("a=" + new string('x', 20000), Encoding.ASCII, "application/x-www-form-urlencoded")).Result;
			Assert.True(r.IsSuccessStatusCode, r.StatusCode.ToString());
		}

		[Fact]
		public void EndedJobIsRecordedInTheAdsWebCache()
		{
			ulong id = (ulong)Device.GetDevice("PC-04").Execute("Quick", "quick.cmd", "", false, false);
			Assert.Contains("jobdetail.aspx?id=" + id, Get("RunningJobs.aspx"));
			Job j = Job.GetJob(id);
			// The job's State and EndTime are edited so that it ran 75 seconds.
			StoreTest.Edit(Site.Store, "//Jobs[@JobID='" + id + "']", "State", "4");
			StoreTest.Edit(Site.Store, "//Jobs[@JobID='" + id + "']", "EndTime", System.Management.ManagementDateTimeConverter.ToDmtfDateTime(j.StartTime.AddSeconds(75)));

			Assert.DoesNotContain("jobdetail.aspx?id=" + id, Get("RunningJobs.aspx"));
			string store = File.ReadAllText(Site.Store);
			Assert.Contains("AdsWebCache", store);
			Assert.Contains("command=&quot;quick.cmd&quot;", store);
			// The cache is stored as escaped XML inside the store, so the command and the 75
			// seconds appear encoded.
			Assert.Contains("&gt;75&lt;/job&gt;", store);
		}
	}
}
