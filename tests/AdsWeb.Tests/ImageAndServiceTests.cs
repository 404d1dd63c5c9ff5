/*
 * Exercises images, image variables and the controller service against a private copy of the
 * sample store that StoreTest sets up for each test. The image tests add, rename, update and
 * retrieve an image and check that duplicates are refused. The variable tests check the stored
 * attribute and which namespace a save lands in. The service tests read the controller's system
 * and user variables. Expected counts and values come from the stub store file, so changing that
 * file changes these tests.
 */
using System;
using System.IO;
using Microsoft.Ads;
using Xunit;

namespace AdsWeb.Tests
{
	public class ImageAndServiceTests : StoreTest
	{
		[Fact]
		public void AddRenameSetInfoAndRetrieve()
		{
			string source = Path.GetTempFileName();
			File.WriteAllText(source, "image bits");
			Image.Add("Vista", "New", source);
			// Adding a second image under a name that already exists must throw
			// ApplicationException, even with a different description.
			Assert.Throws<ApplicationException>(() => Image.Add("Vista", "Again", source));
			Image img = ImageCollection.Load()["Vista"];
			img.UserVariables.Create("lang", "en", false);
			img.Rename("Vista-RTM");
			img.Description = "Released";
			img.SetInfo();

			Image again = Image.GetImage("Vista-RTM");
			Assert.Equal("Released", again.Description);
			Assert.Equal("en", again.UserVariables["lang"].Value);
			// The sample store's two images plus the renamed one make three, so the rename
			// replaced the entry instead of duplicating it.
			Assert.Equal(3, ImageCollection.Load().Count);

			string dest = source + ".copy";
			again.Retrieve(dest);
			Assert.Equal("image bits", File.ReadAllText(dest));
			File.Delete(source);
			File.Delete(dest);
			// Unlike the image just added from a file, Retrieve on the sample image XP-SP2 is
			// expected to throw ApplicationException.
			Assert.Throws<ApplicationException>(() => Image.GetImage("XP-SP2").Retrieve(dest));
		}

		[Fact]
		public void EncryptedImageVariableHasAttributeSeven()
		{
			ImageVariable v = ImageVariable.Create(Image.GetImage("XP-SP2"), "key", "abc", true);
			Assert.Equal(Variable.AttributeValue.ReadWriteEncrypted, v.Attribute);
			Assert.Equal(Variable.AttributeValue.ReadWrite, ImageVariable.Create(Image.GetImage("XP-SP2"), "k2", "x", false).Attribute);
		}

		[Fact]
		public void SystemImageVariableIsSavedInItsNamespace()
		{
			// Appends a system-namespace Arch variable to the store file before anything loads it,
			// so the image gets a system variable and a user variable with the same name.
			File.WriteAllText(Store, File.ReadAllText(Store).Replace("</adsStore>", "<ImageVariables Name=\"Arch\" ImageName=\"XP-SP2\" Namespace=\"System\" Value=\"x86\" Attribute=\"3\" /></adsStore>"));
			Image img = Image.GetImage("XP-SP2");
			img.UserVariables.Create("Arch", "mine", false);
			Variable arch = img.SystemVariables["Arch"];
			arch.Value = "x64";
			arch.SetInfo();
			Image again = Image.GetImage("XP-SP2");
			Assert.Equal("x64", again.SystemVariables["Arch"].Value);
			// The user Arch keeps "mine", so saving the system variable did not overwrite the user
			// variable of the same name.
			Assert.Equal("mine", again.UserVariables["Arch"].Value);
		}

		[Fact]
		public void ServiceByItsTypeIsTheControllersService()
		{
			Service controller = Service.GetService(Service.ServiceType.Controller);
			Assert.Equal("ADSCONTROLLER", controller.DeviceName);
			Assert.Equal("ADS Controller", controller.Description);
		}

		[Fact]
		public void ControllerServiceAndItsVariables()
		{
			// The sample store holds exactly one service, the controller.
			Assert.Equal(1, ServiceCollection.Load().Count);
			Service controller = AdsSystem.ControllerService;
			Assert.Equal(Service.ServiceType.Controller, controller.Type);
			controller.RefreshVariables();
			Assert.Equal("1.1", controller.SystemVariables["Version"].Value);
			Assert.Equal(0, controller.UserVariables.Count);

			controller.UserVariables.Create("Owner", "it", false);
			controller.RefreshVariables();
			// The variable created as "Owner" is found as "owner", so user-variable lookup ignores
			// case; the system collection does not hold it.
			Assert.Equal("it", controller.UserVariables["owner"].Value);
			Assert.Null(controller.SystemVariables["owner"]);
		}
	}
}
