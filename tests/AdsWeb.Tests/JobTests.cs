/*
 * Tests job loading and querying, the parent-child hierarchy, output streams, stopping, deletion
 * and the end-time estimate based on the controller's AdsWebCache variable. Each test runs on its
 * own copy of the sample store. The Ids helper flattens any job collection into an ID array, so
 * the expected order can be compared directly.
 */
using System;
using Microsoft.Ads;
using Xunit;

namespace AdsWeb.Tests
{
	public class JobTests : StoreTest
	{
		[Fact]
		public void LoadRunningHistoryAndWhere()
		{
			JobCollection running = JobCollection.LoadRunning();
			Assert.Equal(1, running.Count);
			// Job 6 is the only running job in the sample store.
			Assert.Equal(6ul, ((Job)running[0]).JobID);

			JobCollection history = JobCollection.LoadHistory(new DateTime(2026, 12, 10, 9, 30, 0));
			history.Sort();
			// After Sort, the history from the given time comes out as 6, 3, 2.
			Assert.Equal(new ulong[] { 6, 3, 2 }, Ids(history));

			// Only failed job 2 matches the filter State > 5.
			Assert.Equal(new ulong[] { 2 }, Ids(JobCollection.Load("State > 5")));
			Assert.Equal(new ulong[] { 3, 4, 5 }, Ids(JobCollection.Load("Description LIKE 'patch%' AND StartTime >= '11 Dec 2026' AND StartTime <= '12 Dec 2026'")));
			// A null filter loads all eight jobs, as "" does further down.
			Assert.Equal(8, JobCollection.Load(null).Count);
		}

		[Fact]
		public void ChildrenParentAndOutput()
		{
			Job set = Job.GetJob(3);
			Assert.Equal(new ulong[] { 4, 5 }, Ids(set.Children));
			Assert.Equal(3ul, ((Job)set.Children[1]).ParentJob.JobID);
			Assert.Null(set.ParentJob);
			Assert.Equal("PC-02 patched.", ((Job)set.Children[1]).GetOutput(Job.OutputType.StandardOut));

			Job failed = Job.GetJob(2);
			Assert.True(failed.IsError());
			// An empty stream comes back as "", not null.
			Assert.Equal("", failed.GetOutput(Job.OutputType.StandardOut));
			Assert.Equal("Image copy failed: disk full", failed.GetOutput(Job.OutputType.StandardError));
			Assert.Equal("Copying tools...\nDone.", Job.GetJob(1).GetOutput(Job.OutputType.Both));
			Assert.Equal(112u, failed.ExitCode);
		}

		[Fact]
		public void RunningChildIndexAndStop()
		{
			// Running job 6 reports index 0 for its running child; set job 3, whose children are
			// finished, reports -1.
			Assert.Equal(0, Job.GetJob(6).RunningChildIndex);
			Assert.Equal(-1, Job.GetJob(3).RunningChildIndex);
			// Stopping job 6 also stops child job 7, ends after its start time and clears PC-01's
			// current job, leaving nothing running.
			Job.GetJob(6).Stop();
			Job stopped = Job.GetJob(6);
			Assert.Equal(Job.JobState.Stopped, stopped.State);
			Assert.True(stopped.EndTime > stopped.StartTime);
			Assert.Equal(Job.JobState.Stopped, Job.GetJob(7).State);
			Assert.Equal(0ul, Device.GetDevice("PC-01").CurrentJobID);
			Assert.Equal(0, JobCollection.LoadRunning().Count);
		}

		[Fact]
		public void DeleteTakesChildren()
		{
			Job.GetJob(3).Delete();
			Assert.Equal(new ulong[] { 1, 2, 6, 7, 8 }, Ids(JobCollection.Load("")));
			// Child job 4 went with its parent.
			Assert.ThrowsAny<Exception>(() => Job.GetJob(4));
		}

		[Fact]
		public void EstimatedEndTimeUsesTheAdsWebCache()
		{
			Job running = Job.GetJob(6);
			// Before any cache entries exist, running job 6 is estimated to end ten minutes after
			// it started.
			Assert.Equal(running.StartTime.AddMinutes(10), running.EstimatedEndTime);

			// Completed jobs 1 and 3 write their durations into the controller's AdsWebCache user
			// variable, keyed by command.
			Job.GetJob(1).UpdateAdsWebCache();
			Job.GetJob(3).UpdateAdsWebCache();
			Service controller = AdsSystem.ControllerService;
			controller.RefreshVariables();
			string cache = controller.UserVariables["AdsWebCache"].Value;
			Assert.Contains("command=\"tools.cmd\"", cache);
			Assert.Contains(">900</job>", cache);
			// Job 1 recorded 900 seconds for tools.cmd; the set job recorded 600 and 1200 for its
			// two children.
			Assert.Contains(">600,1200</job>", cache);

			Job tools = Job.GetJob((ulong)Device.GetDevice("PC-04").Execute("again", "TOOLS.cmd", "", false, false));
			// "TOOLS.cmd" matches the cached tools.cmd entry, so the command lookup ignores case.
			Assert.Equal(tools.StartTime.AddSeconds(900), tools.EstimatedEndTime);
			Job patch = Job.GetJob((ulong)Set.GetSet("Lab").Execute("again", "patch.cmd", "", false, false));
			// The two-member set running patch.cmd is expected to take 1800 seconds, given the
			// cached 600 and 1200.
			Assert.Equal(patch.StartTime.AddSeconds(1800), patch.EstimatedEndTime);

			Variable v = controller.UserVariables["AdsWebCache"];
			v.Value = v.Value.Replace("</adsWeb>", "<job command=\"inventory.cmd\"></job></adsWeb>");
			v.SetInfo();
			// An inventory.cmd entry with no durations must still leave job 6 at the ten-minute
			// estimate.
			Assert.Equal(running.StartTime.AddMinutes(10), Job.GetJob(6).EstimatedEndTime);
		}

		/// <summary>
		/// Casts each element to Job and keeps enumeration order, so the result can be compared
		/// with an ordered expected array.
		/// </summary>
		static ulong[] Ids(System.Collections.IEnumerable jobs)
		{
			System.Collections.Generic.List<ulong> ids = new System.Collections.Generic.List<ulong>();
			foreach (Job j in jobs)
				ids.Add(j.JobID);
			return ids.ToArray();
		}
	}
}
