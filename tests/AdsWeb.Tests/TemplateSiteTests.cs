/*
 * Drives the template, wizard, picker and image pages of the running site through SiteTest's
 * browser-like posts, then checks the outcome through the library on the same store. It covers
 * saving and deleting a template, ACL edits and their refusals, starting jobs from the wizard with
 * a command or a template, the encoding of names passed through picker frames, and adding and
 * deleting an image. Job IDs such as 9 and 11 follow the eight jobs in the sample store.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.Ads;
using Microsoft.Win32.Security;
using Xunit;

namespace AdsWeb.Tests
{
	public class TemplateSiteTests : SiteTest
	{
		public TemplateSiteTests(SiteFixture site) : base(site) { }

		/// <summary>
		/// Returns the count from the confirmation text, or "" when there is none.
		/// </summary>
		string Submitted(string page)
		{
			return Regex.Match(page, @"(\d+) Jobs Submitted Successfully").Groups[1].Value;
		}

		[Fact]
		public void SaveTemplateWithASetTargetThenDelete()
		{
			Get("JobTemplateDetails.aspx?new=1");
			// Saves a new template with a set target and the send-to-device box checked; the
			// resulting page lists Administrators in its ACL.
			string page = PostBack("txtName", "Backup", "txtDescription", "Nightly", "txtcmdScript", "backup.cmd", "txtcmdParameters", "/all",
				"chkcmdSendToDevice", "on", "target", "rdSet", "txtSetName", "Lab", "btnSave.x", "1", "btnSave.y", "1");
			JobTemplate t = JobTemplate.GetJobTemplate("Backup");
			Assert.Equal(JobTemplate.TargetTypeValue.Sets, t.TargetType);
			Assert.Equal("Lab", t.TargetName);
			Assert.Equal(1u, t.Delivery);
			Assert.Contains("BUILTIN\\Administrators", page);

			// The page still posts the checked box, yet a seq.xml script saves Delivery 0 and
			// renders the box unchecked.
			PostBack("txtcmdScript", "seq.xml", "btnSave.x", "1", "btnSave.y", "1");
			Assert.Equal(0u, JobTemplate.GetJobTemplate("Backup").Delivery);
			Assert.DoesNotContain("chkcmdSendToDevice\" checked", Page);

			Get("JobTemplateDetails.aspx?jobtemplate=Backup");
			// An existing template's name field is read-only.
			Assert.Contains(" readonly", Regex.Match(Page, "<input[^>]*txtName[^>]*>").Value);
			// Deleting returns to the template list, which no longer shows Backup but still shows
			// Patch Lab.
			Assert.DoesNotContain("Backup", PostBack("__EVENTTARGET", "btnDelete"));
			Assert.Contains("Patch Lab", Page);
			Assert.Null(JobTemplateCollection.Load()["Backup"]);
		}

		[Fact]
		public void AclAddsEveryoneAndUpdates()
		{
			Get("JobTemplateDetails.aspx?jobtemplate=Patch+Lab");
			string page = PostBack("ACLControl1$txtName", "Everyone", "ACLControl1$btnAddVariable", "Add");
			Assert.Contains(">Everyone<", page);
			// Takes the chkReadExecute name after which no chkRead box and no ctl01 appear, which
			// is the grid's last row, where Everyone was just added.
			string row = Regex.Match(page, @"ACLControl1\$SecurityGrid\$ctl\d+\$chkReadExecute(?=""[^>]*/>(?:(?!chkRead""|ctl01).)*$)", RegexOptions.Singleline).Value;
			PostBack(row, "on", "btnUpdate.x", "1", "btnUpdate.y", "1");

			Dacl dacl = JobTemplate.GetJobTemplate("Patch Lab").GetSecurityDescriptor().Dacl;
			Assert.Equal(2, dacl.Count);
			Assert.True(dacl.GetAce(1).Sid == new Sid("Everyone"));
			// Everyone gets read plus execute, and the Administrators ACE keeps full access.
			Assert.Equal((AccessType)(AdsAccessType.ADS_READ | AdsAccessType.ADS_EXECUTE), dacl.GetAce(1).AccessType);
			Assert.Equal((AccessType)AdsAccessType.ADS_ALL_ACCESS, dacl.GetAce(0).AccessType);
			Assert.Contains(">Everyone<", Get("JobTemplateDetails.aspx?jobtemplate=Patch+Lab"));
		}

		[Fact]
		public void AclRefusesEmptyUnknownAndListedNames()
		{
			Get("JobTemplateDetails.aspx?jobtemplate=Patch+Lab");
			// Empty, unresolvable and already-listed names each get their own message and are not
			// added.
			Assert.Contains("Please enter a valid user name", PostBack("ACLControl1$txtName", "", "ACLControl1$btnAddVariable", "Add"));
			Assert.Contains("Invalid Name:", PostBack("ACLControl1$txtName", "no-such-account-here", "ACLControl1$btnAddVariable", "Add"));
			Assert.Contains("This user/group already exists", PostBack("ACLControl1$txtName", "BUILTIN\\Administrators", "ACLControl1$btnAddVariable", "Add"));
		}

		[Fact]
		public void WizardCommandOnTwoDevicesAndASet()
		{
			Get("StartJobWizard.aspx?devices=PC-03,PC-04&sets=Lab");
			// TabStrip1 1 selects the command tab; executing with no script is refused.
			Assert.Contains("A script must be specified.", PostBack("TabStrip1", "1", "btnExecute.x", "1", "btnExecute.y", "1"));
			string page = PostBack("TabStrip1", "1", "txtcmdDescription", "Collect", "txtcmdScript", "collect.cmd", "btnExecute.x", "1", "btnExecute.y", "1");
			// Two devices and one set give three submitted jobs; the set job is 11, with a child
			// per Lab member.
			Assert.Equal("3", Submitted(page));
			Assert.Contains("JobDetail.aspx?id=11", page);
			Assert.Equal(Job.TargetTypeEnum.Set, Job.GetJob(11).TargetType);
			Assert.Equal(2, Job.GetJob(11).Children.Count);
			Assert.Equal("collect.cmd", Job.GetJob(9).Command);
			// A set name containing & is HTML-encoded in the wizard's target list.
			Assert.Contains("&nbsp;R&amp;D lab&nbsp;", Get("StartJobWizard.aspx?sets=" + Uri.EscapeDataString("R&D lab")));
		}

		[Fact]
		public void PickersHandTheNameToTheirPage()
		{
			JobTemplate.Create("O'Neil kit", "", "kit.cmd", "");
			Set.Create("R&D lab", "");
			// Loads the template picker that the device page embeds in an iframe, following the
			// iframe's src.
			string list = Get(Attr(Regex.Match(Get("DeviceDetails.aspx?device=PC-04"), "<iframe[^>]*>").Value, "src"));
			Assert.Contains("onclick=\"window.parent.setJobTemplate(&#39;O\\u0027Neil kit&#39;);\"", list);
			list = Get(Attr(Regex.Match(Get("JobTemplateDetails.aspx?new=1"), "<iframe[^>]*>").Value, "src"));
			Assert.Contains("onclick=\"window.parent.setSetName(&#39;R&amp;D lab&#39;);\"", list);
		}

		[Fact]
		public void WizardTemplateOnADevice()
		{
			Get("StartJobWizard.aspx?devices=PC-04");
			Assert.Contains("A template must be specified.", PostBack("btnExecute.x", "1", "btnExecute.y", "1"));
			// Finds the name of the Grid checkbox labelled Install Office.
			string box = Regex.Match(Page, @"name=""(Grid\$ctl\d+\$chkBox)""[^>]*/>&nbsp;<span[^>]*>Install Office<").Groups[1].Value;
			Assert.Equal("1", Submitted(PostBack(box, "on", "btnExecute.x", "1", "btnExecute.y", "1")));
			Assert.Equal("office\\setup.cmd", Job.GetJob(9).Command);
			HttpResponseMessage r = Http.GetAsync("StartJobWizard.aspx").Result;
			// With no devices or sets in the query, the wizard shows this message.
			Assert.Contains("A target list of devices or sets must be specified.", r.Content.ReadAsStringAsync().Result);
		}

		[Fact]
		public void AddAndDeleteAnImage()
		{
			string source = Path.GetTempFileName();
			Get("ImageAdd.aspx");
			// Saving the image form returns a page that lists Vista; a second add under the same
			// name is refused.
			Assert.Contains(">Vista<", PostBack("txtName", "Vista", "txtDescription", "New", "txtSourcePath", source, "btnSave.x", "1", "btnSave.y", "1"));
			Get("ImageAdd.aspx");
			Assert.Contains("Unable to add image", PostBack("txtName", "Vista", "btnSave.x", "1", "btnSave.y", "1"));

			string page = Get("ImagesConfigure.aspx");
			// Finds the Delete link's postback target in the row whose next cell is Vista.
			string delete = Regex.Match(page, @"__doPostBack\(&#39;(ImageGrid\$ctl\d+\$ctl00)&#39;,&#39;&#39;\)"">Delete</a></td><td>Vista<").Groups[1].Value;
			Assert.DoesNotContain(">Vista<", PostBack("__EVENTTARGET", delete));
			// Only the two sample images remain.
			Assert.Equal(2, ImageCollection.Load().Count);
			File.Delete(source);
		}
	}
}
