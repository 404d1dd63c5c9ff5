/*
 * Calls the library's Device, DeviceCollection, variable and Job members directly against the
 * store that StoreTest sets up, with no site involved. Each test reads objects back with a fresh
 * GetDevice or Load, which shows that changes were written to the store rather than only kept in
 * memory.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Ads;
using Xunit;

namespace AdsWeb.Tests
{
	public class DeviceTests : StoreTest
	{
		[Fact]
		public void CreateGetAndLoadWithLike()
		{
			Device.Create("PC-09", "Lab spare");
			Assert.Equal("Lab spare", Device.GetDevice("PC-09").Description);
			// Five devices now exist, which is four from the store plus the one just created.
			Assert.Equal(5, DeviceCollection.LoadAll().Count);
			// LIKE ignores case here: 'pc-0%' matches names beginning "PC-0". The results come
			// back ordered by name.
			DeviceCollection found = DeviceCollection.Load("Name LIKE 'pc-0%' AND Description LIKE 'Lab%'");
			Assert.Equal(new[] { "PC-01", "PC-02", "PC-09" }, new[] { found[0].Name, found[1].Name, found[2].Name });
			// An empty filter loads every device.
			Assert.Equal(5, DeviceCollection.Load("").Count);

			// A name with an apostrophe must survive both Create and the later SetInfo.
			Device quoted = Device.Create("O'Neil", "Quoted");
			quoted.Description = "Saved";
			quoted.SetInfo();
			Assert.Equal("Saved", Device.GetDevice("O'Neil").Description);
		}

		[Fact]
		public void GetDeviceOfUnknownNameFails()
		{
			Assert.ThrowsAny<Exception>(() => Device.GetDevice("nope"));
		}

		[Fact]
		public void ManageTakesAndReleasesControl()
		{
			Device d = Device.GetDevice("PC-02");
			d.Manage(true);
			Assert.True(d.Control);
			// Taking control leaves the device ready.
			Assert.True(Device.GetDevice("PC-02").IsReady());
			Device.GetDevice("PC-01").Manage(false);
			Assert.False(Device.GetDevice("PC-01").Control);
		}

		[Fact]
		public void SetInfoAdminIPAndHWAddr()
		{
			Device d = Device.GetDevice("PC-04");
			d.Description = "Reused";
			d.JobTemplate = "Patch Lab";
			d.SetInfo();
			d.SetAdminIPAddr("10.0.0.14");
			d.SetHWAddr(DeviceHWAddr.TypeValue.AdminMAC, "AA-BB");
			// PC-02 already has an AdminMAC. Setting another replaces it, so the count asserted
			// below stays 1.
			Device.GetDevice("PC-02").SetHWAddr(DeviceHWAddr.TypeValue.AdminMAC, "CC-DD");

			Device again = Device.GetDevice("PC-04");
			Assert.Equal("Reused", again.Description);
			Assert.Equal("Patch Lab", again.JobTemplate);
			Assert.Equal("10.0.0.14", again.AdminIPAddr);
			Assert.Equal("AA-BB", again.GetHWAddrAsString(DeviceHWAddr.TypeValue.AdminMAC));
			// An address type never set reads as null.
			Assert.Null(again.GetHWAddrAsString(DeviceHWAddr.TypeValue.SerialNumber));
			Device pc2 = Device.GetDevice("PC-02");
			Assert.Equal("CC-DD", pc2.GetHWAddrAsString(DeviceHWAddr.TypeValue.AdminMAC));
			Assert.Equal(1, pc2.HWAddrs.Count);
		}

		[Fact]
		public void VariablesCreateUpdateMaskAndDelete()
		{
			Device d = Device.GetDevice("PC-01");
			d.Variables.Create("owner", "ann", false);
			Variable secret = d.Variables.Create("pin", "1234", true);
			// The Value of an encrypted variable is masked, while RawValue keeps what was stored.
			Assert.Equal("********", secret.Value);
			Assert.Equal("1234", secret.RawValue);

			// Variable names are looked up without regard to case.
			Variable owner = Device.GetDevice("PC-01").Variables["OWNER"];
			owner.Value = "bob";
			owner.SetInfo();
			DeviceVariableCollection vars = Device.GetDevice("PC-01").Variables;
			Assert.Equal("bob", vars["owner"].Value);
			Assert.True(vars["pin"].IsEncrypted);
			Assert.Equal("********", vars["pin"].Value);

			vars["owner"].Delete();
			// The name indexer returns null once the variable is deleted.
			Assert.Null(Device.GetDevice("PC-01").Variables["owner"]);

			// A system variable is saved in its own namespace, not over the user one of that name.
			File.WriteAllText(Store, File.ReadAllText(Store).Replace("</adsStore>", "<DeviceVariables Name=\"site\" DeviceName=\"PC-03\" Namespace=\"System\" Value=\"B1\" Attribute=\"3\" /></adsStore>"));
			Variable system = Device.GetDevice("PC-03").Variables[1];
			system.Value = "B2";
			system.SetInfo();
			// The user "site" keeps its value after the system one is saved.
			Assert.Equal("Building 4", Device.GetDevice("PC-03").Variables["site"].Value);
			Assert.Equal("B2", Device.GetDevice("PC-03").Variables[1].Value);
		}

		[Fact]
		public void MatchDeviceVariableSubstitutesSystemAndUserValues()
		{
			Device d = Device.GetDevice("PC-02");
			d.Variables.Create("Site", "Hall", false);
			// The regex takes each $...$ token to MatchDeviceVariable. System names match whatever
			// their case, a user variable gives its value, and an unknown one gives nothing, hence
			// "[]".
			string cmd = Regex.Replace("ping $device.system.adminip$ $Device.System.Name$ $device.system.adminmac$ $device.user.site$ [$device.user.none$]",
				@"\$((\\\$)|[^\$(\\\$)])+\$", new MatchEvaluator(Device.GetDevice("PC-02").MatchDeviceVariable));
			Assert.Equal("ping 10.0.0.12 PC-02 00-0C-29-3A-11-02 Hall []", cmd);
		}

		[Fact]
		public void ExecuteMakesDeviceBusyAndDeleteLeavesSets()
		{
			long id = Device.GetDevice("PC-04").Execute("Run it", "run.cmd", "/x", true, false);
			Device d = Device.GetDevice("PC-04");
			// Executing a job records its ID on the device and makes the device Busy.
			Assert.Equal((ulong)id, d.CurrentJobID);
			Assert.Equal("Busy", d.StateDescription);
			Job j = Job.GetJob((ulong)id);
			Assert.Equal(Job.JobState.Running, j.State);
			Assert.Equal(Job.TargetTypeEnum.Device, j.TargetType);
			Assert.Equal("run.cmd", j.Command);

			Device.GetDevice("PC-01").Delete();
			Assert.Null(DeviceCollection.LoadAll()["PC-01"]);
			// Deleting PC-01 leaves Lab with one device.
			Assert.Equal(1, Set.GetSet("Lab").Devices.Count);
		}
	}
}
