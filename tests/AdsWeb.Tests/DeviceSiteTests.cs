/*
 * Drives the site's set, device, dialog, task and variable pages through the SiteTest helpers,
 * posting form fields as a browser would. Each test then checks two things: the returned HTML (or
 * the address it ended on), and the store as read back through the library's Set, Device, Job and
 * Service objects. Image buttons are posted as their ".x" and ".y" coordinate fields. Grid
 * controls are posted as their generated "$ctlNN" names, which the tests pull out of the page
 * text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.Ads;
using Xunit;

namespace AdsWeb.Tests
{
	public class DeviceSiteTests : SiteTest
	{
		public DeviceSiteTests(SiteFixture site) : base(site) { }

		// The checkbox a browser posts for the grid row showing this device.
		string Check(string device)
		{
			// Singleline lets the dot span rows. The tempered token between the checkbox and the
			// label refuses to cross another "chkBox", so the captured name belongs to the same
			// grid row as the label whose text is exactly the given device. The device text must
			// be given as it appears in the HTML, encoded where needed.
			Match m = Regex.Match(Page, @"name=""([^""]*chkBox)""[^>]*/>(?:(?!chkBox).)*?lblName"">" + Regex.Escape(device) + "<", RegexOptions.Singleline);
			Assert.True(m.Success, device);
			return m.Groups[1].Value;
		}

		static string Listed(string page)
		{
			// The asserts compare the result with comma-joined device names, and with an empty
			// string once the grid holds none.
			return Listed(page, @"lblName"">([^<]*)<");
		}

		[Fact]
		public void CreateRenameAndDeleteASet()
		{
			Get("SetDetails.aspx?new=1");
			// The saved name comes back inside a script call, which is how the test knows the save
			// went through.
			Assert.Contains("onSetNameChange('Kiosks')", PostBack("txtName", "Kiosks", "txtDescription", "Lobby", "btnSave.x", "1", "btnSave.y", "1"));
			PostBack("__EVENTTARGET", "btnShowDevices");
			// Asked to show devices, the page lands on the set's device list.
			Assert.EndsWith("SetDeviceList.aspx?set=Kiosks", PageUrl.ToString());
			Get("SetDetails.aspx?set=Kiosks");
			// Saving an existing set under a new name renames it. The new description is also
			// stored.
			Assert.Contains("onSetNameChange('Kiosk2')", PostBack("txtName", "Kiosk2", "txtDescription", "Hall", "btnSave.x", "1", "btnSave.y", "1"));
			Assert.Equal("Hall", Set.GetSet("Kiosk2").Description);
			// The start page's menu links to the set by its new name.
			Assert.Contains("'SetDetails.aspx?set=Kiosk2'", Get("default.aspx"));
			Get("SetDetails.aspx?set=Kiosk2");

			// Deleting the set returns to the start page framing the sets list.
			Assert.Contains("default.aspx?frame=SetsConfigure.aspx", PostBack("__EVENTTARGET", "btnDelete"));
			Assert.Null(SetCollection.Load()["Kiosk2"]);
			Get("SetsConfigure.aspx");
			// This posts the event of the first control in SetGrid's first row. The assert that
			// follows shows one set fewer.
			PostBack("__EVENTTARGET", "SetGrid$ctl01$ctl00");
			Assert.Equal(1, SetCollection.Load().Count);
			Get("SetDetails.aspx?new=1");
			Assert.Contains("onSetNameChange('O\\u0027Brien lab')", PostBack("txtName", "O'Brien lab", "btnSave.x", "1", "btnSave.y", "1"));
		}

		[Fact]
		public void NamesWithAmpersandOpenFromTheirLinks()
		{
			Set.Create("R&D lab", "Research");
			JobTemplate.Create("R&D kit", "Kit", "kit.cmd", "");
			// The test follows the href of the anchor whose text is the encoded name. The page it
			// reaches must still show that set or template, so the ampersand in the link has to
			// survive.
			Get(Attr(Regex.Match(Get("SetsConfigure.aspx"), "<a href=[^>]*>R&amp;D lab<").Value, "href"));
			Assert.Contains("R&amp;D lab Devices", PostBack("__EVENTTARGET", "btnShowDevices"));
			Assert.Contains("value=\"R&amp;D kit\"", Get(Attr(Regex.Match(Get("JobTemplatesConfigure.aspx"), "<a href=[^>]*>R&amp;D kit<").Value, "href")));
		}

		[Fact]
		public void AddRemoveAndDeleteSetDevices()
		{
			Get("SetDeviceList.aspx?set=Servers");
			// One unknown name among valid ones adds the valid ones and reports the unknown one in
			// the page.
			string page = PostBack("addDevices", "PC-04,PC-01,nope", "btnAddDevices", "");
			Assert.Equal("PC-01,PC-03,PC-04", string.Join(",", SetTests.Names(Set.GetSet("Servers").Devices)));
			Assert.Contains("Error adding device nope to set Servers", page);

			// Removing devices from a set only takes them out of its grid.
			PostBack(Check("PC-04"), "on", Check("PC-03"), "on", "__EVENTTARGET", "btnRemoveDevice");
			Assert.Equal("PC-01", Listed(Page));
			// Deleting a device drops it from the set, and the next assert shows it gone from
			// every device as well.
			PostBack(Check("PC-01"), "on", "__EVENTTARGET", "btnDeleteDevice");
			Assert.Equal("", Listed(Page));
			Assert.Null(DeviceCollection.LoadAll()["PC-01"]);

			// The device list's "Add To Set" posts the names without the page's state.
			Http.PostAsync("SetDeviceList.aspx?set=Lab", new FormUrlEncodedContent(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "btnAddDevices", "" }, { "addDevices", "PC-03" } })).Wait();
			// Lab's expected list has no PC-01 because that device was deleted earlier in this
			// test.
			Assert.Equal("PC-02,PC-03", string.Join(",", SetTests.Names(Set.GetSet("Lab").Devices)));
		}

		[Fact]
		public void SetDeviceListNeedsASetName()
		{
			HttpResponseMessage r = Http.GetAsync("SetDeviceList.aspx?set=").Result;
			// An empty set name fails the request, and the error text says why.
			Assert.False(r.IsSuccessStatusCode);
			Assert.Contains("Invalid Set Name", r.Content.ReadAsStringAsync().Result);
		}

		[Fact]
		public void FindDevicesAndHandThemBack()
		{
			Device.Create("CTL-01", "Lab controller");
			// Setting ADSService on CTL-01 keeps it out of the expected result, although its
			// description also holds "lab".
			StoreTest.Edit(Site.Store, "//Devices[@Name='CTL-01']", "ADSService", "1");
			Get("SelectDeviceDialog.aspx?title=Pick&action=" + Uri.EscapeDataString("done('_DEVICES_')"));
			Assert.Equal("PC-01,PC-02", Listed(PostBack("txtDescription", "lab", "btnFind.x", "1", "btnFind.y", "1")));
			Assert.Equal("PC-02", Listed(PostBack("txtAdminIPAddr", "10.0.0.1", "btnFind.x", "1", "btnFind.y", "1")));
			// OK returns only a script that runs the action with _DEVICES_ replaced by the checked
			// names, then closes the window.
			Assert.Equal("<script>done('PC-02'); window.close();</script>", PostBack(Check("PC-02"), "on", "btnOk.x", "1", "btnOk.y", "1"));

			Device.Create("O'Neil", "spare");
			Get("SelectDeviceDialog.aspx?action=" + Uri.EscapeDataString("done('_DEVICES_')"));
			PostBack("txtName", "O'", "btnFind.x", "1", "btnFind.y", "1");
			Assert.Equal("<script>done('O\\u0027Neil'); window.close();</script>", PostBack(Check("O&#39;Neil"), "on", "btnOk.x", "1", "btnOk.y", "1"));
		}

		[Fact]
		public void TakeAndReleaseControl()
		{
			Device.Create("O'Neil", "spare");
			// The devices list carries a name with an apostrophe, and the status script for it
			// must escape it.
			string page = Get("TaskControl.aspx?manage=1&devices=PC-02,PC-04,O'Neil&onStatusChange=showStatus&onDone=%2FDeviceList.aspx");
			Assert.Contains("showMessage('Taking control of PC-02')", page);
			Assert.Contains("showStatus('PC-04','True','Disconnected')", page);
			Assert.Contains("showStatus('O\\u0027Neil','True','Disconnected')", page);
			Assert.Contains("<script>location.replace('/DeviceList.aspx');</script>", page);
			Assert.True(Device.GetDevice("PC-04").Control);

			// The list mixes a known device with an unknown one, and this run ends without the
			// onDone redirect.
			page = Get("TaskControl.aspx?manage=0&devices=PC-01,nope&onStatusChange=showStatus&onDone=%2FDeviceList.aspx");
			Assert.Contains("showStatus('PC-01','False','Busy')", page);
			Assert.DoesNotContain("location.replace", page);
			Assert.False(Device.GetDevice("PC-01").Control);
		}

		[Fact]
		public void DeviceCommandsRunOnServerClientAndController()
		{
			// Inside the grid's script the command name appears with escaped quotes and "+" for
			// its space.
			Assert.Contains("onExternalCommand(\\'Devices$DeviceGrid\\', \\'Remote+Desktop\\')", Get("DeviceList.aspx"));
			Device.Create("localhost", "this machine");
			Assert.Contains("<script>location.replace('/DeviceList.aspx');</script>", Get("RunDeviceExternalCommand.aspx?command=Ping&devices=localhost&onDone=%2FDeviceList.aspx"));
			// A host that cannot be resolved makes Ping fail. The error names the command template
			// before substitution.
			Assert.Contains("showError('Command ping -c 1 -W 2 %Device.Name% failed with", Get("RunDeviceExternalCommand.aspx?command=Ping&devices=no-such-host.invalid&onDone=%2FDeviceList.aspx"));
			// Remote Desktop is handed to the browser, with the device's admin address put into
			// the command.
			Assert.Contains("runCommand('mstsc /v:10.0.0.12');", Get("RunDeviceExternalCommand.aspx?command=Remote+Desktop&devices=PC-02&onDone=%2FDeviceList.aspx"));
			// Install Office creates a controller job. The assert that follows confirms job 9
			// holds its command.
			Assert.Contains("JobDetail.aspx?id=9", Get("RunDeviceExternalCommand.aspx?command=Install+Office&devices=PC-04&onDone=%2FDeviceList.aspx"));
			Assert.Contains("<a href=\"/DeviceList.aspx\">", Page);
			Assert.Equal("office\\setup.cmd", Job.GetJob(9).Command);
			// An unknown command name is refused with this message.
			Assert.Contains("Invalid external device command Reboot", Http.GetAsync("RunDeviceExternalCommand.aspx?command=Reboot&devices=PC-04").Result.Content.ReadAsStringAsync().Result);
		}

		[Fact]
		public void SaveDeviceDetailsAndVariables()
		{
			Get("DeviceDetails.aspx?new=1");
			PostBack("txtName", "PC-10", "txtDescription", "New one", "txtJobTemplate", "Patch Lab", "txtAdminIPAddr", "10.0.0.20", "txtAdminMAC", "AA-10", "btnSave.x", "1", "btnSave.y", "1");
			Device d = Device.GetDevice("PC-10");
			Assert.Equal("Patch Lab", d.JobTemplate);
			Assert.Equal("10.0.0.20", d.AdminIPAddr);
			Assert.Equal("AA-10", d.GetHWAddrAsString(DeviceHWAddr.TypeValue.AdminMAC));
			Assert.Contains("value=\"PC-10\"", Page);

			// This postback has no txtName, so it edits the device just saved. An empty
			// txtJobTemplate is accepted.
			PostBack("txtDescription", "Renamed", "txtJobTemplate", "", "txtAdminIPAddr", "10.0.0.20", "txtAdminMAC", "AA-11", "btnSave.x", "1", "btnSave.y", "1");
			Assert.Equal("Renamed", Device.GetDevice("PC-10").Description);
			Assert.Equal("AA-11", Device.GetDevice("PC-10").GetHWAddrAsString(DeviceHWAddr.TypeValue.AdminMAC));

			string page = PostBack("VariablesControl1$txtName", "pin", "VariablesControl1$txtValue", "1234", "VariablesControl1$chkEncrypted", "on", "VariablesControl1$btnAddVariable.x", "1", "VariablesControl1$btnAddVariable.y", "1");
			// An encrypted variable is shown masked, while the library still holds its raw value.
			Assert.Contains("lblValue\">********<", page);
			Assert.Equal("1234", Device.GetDevice("PC-10").Variables["pin"].RawValue);
			// The delete button's generated name is taken from the current page's variable grid.
			PostBack("__EVENTTARGET", Regex.Match(Page, @"VariablesControl1\$VariableGrid\$ctl\d+\$btnDelete").Value);
			Assert.Equal(0, Device.GetDevice("PC-10").Variables.Count);
		}

		[Fact]
		public void ControllerVariables()
		{
			string page = Get("Controller.aspx");
			Assert.Contains("lblValue\">1.1<", page);
			// System variables are listed, but the page offers no field to add one.
			Assert.DoesNotContain("SystemVariables$txtName", page);
			page = PostBack("UserVariables$txtName", "Region", "UserVariables$txtValue", "EU", "UserVariables$btnAddVariable.x", "1", "UserVariables$btnAddVariable.y", "1");
			Assert.Contains("lblValue\">EU<", page);
			Service c = AdsSystem.ControllerService;
			// The new user variable is read back through the library after RefreshVariables, not
			// from the page.
			c.RefreshVariables();
			Assert.Equal("EU", c.UserVariables["Region"].Value);
		}
	}
}
