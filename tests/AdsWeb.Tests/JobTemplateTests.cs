/*
 * Tests job templates in the library against a fresh store copy: the Create and SetInfo round
 * trip, Execute on a device or a set, security descriptor persistence and the list of devices tied
 * to a template. Named templates such as "Install Office" and "Patch Lab" come from the sample
 * store.
 */
using Microsoft.Ads;
using Microsoft.Win32.Security;
using Xunit;

namespace AdsWeb.Tests
{
	public class JobTemplateTests : StoreTest
	{
		[Fact]
		public void CreateAndSetInfo()
		{
			JobTemplate t = JobTemplate.Create("Backup", "Nightly", "backup.cmd", "/all");
			// A newly created template starts with Delivery 0.
			Assert.Equal(0u, t.Delivery);
			t.TargetType = JobTemplate.TargetTypeValue.Sets;
			t.TargetName = "Lab";
			t.WillReboot = true;
			t.Delivery = 1;
			t.SetInfo();
			JobTemplate again = JobTemplateCollection.Load()["Backup"];
			Assert.Equal(JobTemplate.TargetTypeValue.Sets, again.TargetType);
			Assert.Equal("Lab", again.TargetName);
			Assert.True(again.WillReboot);
			// Parameters passed to Create survive SetInfo and a reload.
			Assert.Equal("/all", again.Parameters);
		}

		[Fact]
		public void ExecuteOnDeviceAndOnSet()
		{
			JobTemplate t = JobTemplate.GetJobTemplate("Install Office");
			Job onDevice = Job.GetJob((ulong)t.Execute("PC-04", JobTemplate.TargetTypeValue.Devices));
			Assert.Equal("office\\setup.cmd", onDevice.Command);
			Assert.Equal("/q", onDevice.CommandParameters);
			Assert.Equal("PC-04", onDevice.TargetName);

			Job onSet = Job.GetJob((ulong)t.Execute("Lab", JobTemplate.TargetTypeValue.Sets));
			Assert.Equal(Job.TargetTypeEnum.Set, onSet.TargetType);
			Assert.Equal(2, onSet.Children.Count);
			// Executing against an unknown device name throws ApplicationException.
			Assert.Throws<System.ApplicationException>(() => t.Execute("nope", JobTemplate.TargetTypeValue.Devices));
			// A template created with null command and parameters still executes and returns a
			// positive job ID.
			Assert.True(JobTemplate.Create("No command", "", null, null).Execute("PC-04", JobTemplate.TargetTypeValue.Devices) > 0);
		}

		[Fact]
		public void SecurityDescriptorRoundTrip()
		{
			JobTemplate t = JobTemplate.GetJobTemplate("Patch Lab");
			SecurityDescriptor sd = t.GetSecurityDescriptor();
			// The sample template's DACL holds a single ACE, for Administrators.
			Assert.Equal(1, sd.Dacl.Count);
			Assert.True(sd.Dacl.GetAce(0).Sid == new Sid("BUILTIN\\Administrators"));
			// The ADS access flag is cast to the security library's AccessType to serve as the ACE
			// mask.
			sd.Dacl.AddAce(new AceAccessAllowed(new Sid("Everyone"), (AccessType)AdsAccessType.ADS_READ));
			t.SetSecurityDescriptor(sd);

			Dacl dacl = JobTemplate.GetJobTemplate("Patch Lab").GetSecurityDescriptor().Dacl;
			Assert.Equal(2, dacl.Count);
			Assert.True(dacl.GetAce(1).Sid == new Sid("Everyone"));
			Assert.Equal((AccessType)AdsAccessType.ADS_READ, dacl.GetAce(1).AccessType);
		}

		[Fact]
		public void DevicesAreThoseNamingTheTemplate()
		{
			// Names sorts the device names, so the comparison does not depend on collection order.
			Assert.Equal(new[] { "PC-03" }, SetTests.Names(JobTemplate.GetJobTemplate("Install Office").Devices));
			Assert.Equal(0, JobTemplate.GetJobTemplate("Patch Lab").Devices.Count);
		}

		[Fact]
		public void DevicesAreReadAgainAfterAFailedRead()
		{
			JobTemplate t = JobTemplate.GetJobTemplate("Install Office");
			string saved = System.IO.File.ReadAllText(Store);
			// Emptying the store makes the next Devices read throw; once the file is restored, the
			// same object reads its devices again, so the failed read was not kept.
			System.IO.File.WriteAllText(Store, "");
			Assert.Throws<System.ApplicationException>(() => t.Devices);
			System.IO.File.WriteAllText(Store, saved);
			Assert.Equal(1, t.Devices.Count);
		}
	}
}
