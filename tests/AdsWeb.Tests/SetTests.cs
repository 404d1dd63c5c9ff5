using System;
using System.IO;
using Microsoft.Ads;
using Xunit;

namespace AdsWeb.Tests
{
	public class SetTests : StoreTest
	{
		[Fact]
		public void CreateRenameAndDelete()
		{
			Set s = Set.Create("O'Brien", "first");
			s.Description = "second";
			s.Name = "Renamed";
			s.SetInfo();
			Assert.Null(SetCollection.Load()["O'Brien"]);
			Assert.Equal("second", SetCollection.Load()["renamed"].Description);

			Set.GetSet("Renamed").Delete();
			Assert.Equal(2, SetCollection.Load().Count);

			Set made = new Set();
			made.Name = "Lab";
			made.Description = "Made here";
			made.SetInfo();
			Assert.Equal("Made here", Set.GetSet("Lab").Description);
		}

		[Fact]
		public void RenameToExistingNameFails()
		{
			Set s = Set.GetSet("Lab");
			s.Name = "Servers";
			Assert.Throws<ApplicationException>(() => s.SetInfo());
		}

		[Fact]
		public void AddAndRemoveDevices()
		{
			Set s = Set.GetSet("Servers");
			s.AddDevice("PC-04");
			s.AddDevice(Device.GetDevice("PC-01"));
			s.RemoveDevice("PC-03");
			Device.Create("O'Neil", "");
			s.AddDevice("O'Neil");
			Assert.Contains("O'Neil", Names(Set.GetSet("Servers").Devices));
			s.RemoveDevice("O'Neil");
			Assert.Equal(new[] { "PC-01", "PC-04" }, Names(Set.GetSet("Servers").Devices));
			Assert.Throws<ApplicationException>(() => s.AddDevice("nope"));
		}

		[Fact]
		public void DevicesAreReadAgainAfterAFailedRead()
		{
			Set s = Set.GetSet("Lab");
			JobTemplate t = JobTemplate.GetJobTemplate("Install Office");
			string saved = File.ReadAllText(Store);
			File.WriteAllText(Store, "");
			Assert.Throws<ApplicationException>(() => s.Devices);
			Assert.Throws<ApplicationException>(() => t.Devices);
			File.WriteAllText(Store, saved);
			Assert.Equal(2, s.Devices.Count);
			Assert.Equal(1, t.Devices.Count);
		}

		[Fact]
		public void ExecuteMakesOneChildJobPerMember()
		{
			long id = Set.GetSet("Lab").Execute("Patch", "p.cmd", "", false, true);
			Job j = Job.GetJob((ulong)id);
			Assert.Equal(Job.TargetTypeEnum.Set, j.TargetType);
			Assert.Equal(2, j.Children.Count);
			foreach (Job c in j.Children)
			{
				Assert.Equal(j.JobID, c.ParentJobID);
				Assert.Equal(Job.JobState.Running, c.State);
				Assert.Equal(c.JobID, Device.GetDevice(c.TargetName).CurrentJobID);
			}
		}

		public static string[] Names(DeviceCollection devices)
		{
			string[] names = new string[devices.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = devices[i].Name;
			Array.Sort(names);
			return names;
		}
	}
}
