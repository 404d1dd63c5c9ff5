/*
 * Tests sets against a fresh store copy: create, rename and delete, refusal of a duplicate name on
 * rename, adding and removing members, and Execute creating one running child job per member
 * device.
 */
using System;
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
			// The old name is gone after the rename, and the lookup by "renamed" shows that set
			// names ignore case.
			Assert.Equal("second", SetCollection.Load()["renamed"].Description);

			Set.GetSet("Renamed").Delete();
			// Only the sample store's two sets remain.
			Assert.Equal(2, SetCollection.Load().Count);

			Set made = new Set();
			made.Name = "Lab";
			made.Description = "Made here";
			// A Set made with new and given the existing name Lab saves onto that set, while a
			// rename onto an existing name is refused below.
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
			Assert.Equal(new[] { "PC-01", "PC-04" }, Names(Set.GetSet("Servers").Devices));
			// Adding an unknown device throws ApplicationException.
			Assert.Throws<ApplicationException>(() => s.AddDevice("nope"));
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
				// Each child is the current job of its member device.
				Assert.Equal(c.JobID, Device.GetDevice(c.TargetName).CurrentJobID);
			}
		}

		/// <summary>
		/// Sorted so callers can compare names whatever the collection's order.
		/// </summary>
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
