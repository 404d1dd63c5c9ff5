/*
 * Starts the web site once for all site tests and gives each test an HTTP client that keeps
 * cookies like a browser. SiteFixture copies the sample store, picks a free loopback port,
 * launches start.sh with PORT and ADS_STORE set, and polls help.aspx until the site answers;
 * SiteCollection shares that one fixture across the Site collection. SiteTest overwrites the
 * shared store at the start of each test and keeps the last page and its URL. PostBack rebuilds
 * the form from that page, so a test must Get a page before posting back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace AdsWeb.Tests
{
	// Starts the site the way the README does (start.sh), on a free port with its own store.
	public class SiteFixture : IDisposable
	{
		public readonly string Store = Path.Combine(Path.GetTempPath(), "ads-site-" + Guid.NewGuid().ToString("N") + ".xml");
		public readonly int Port;
		private Process _site;

		public SiteFixture()
		{
			File.Copy(Path.Combine(StoreTest.Root, "stubs", "ads-store.xml"), Store);
			// Binding to port 0 lets the OS choose a free port; the listener stops right away so
			// the site can take the port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			Port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			ProcessStartInfo psi = new ProcessStartInfo("bash", Path.Combine(StoreTest.Root, "002_MicrosoftAdsWeb", "start.sh")) { UseShellExecute = false };
			psi.EnvironmentVariables["PORT"] = Port.ToString();
			psi.EnvironmentVariables["ADS_STORE"] = Store;
			_site = Process.Start(psi);
			// Polls every 500 ms for up to 90 seconds, ignoring connection errors while starting;
			// a site process that has exited fails at once.
			using (HttpClient http = new HttpClient())
				for (DateTime end = DateTime.Now.AddSeconds(90); ; Thread.Sleep(500))
				{
					try
					{
						if (http.GetAsync("http://127.0.0.1:" + Port + "/help.aspx").Result.IsSuccessStatusCode)
							break;
					}
					catch (Exception) { }
					if (DateTime.Now > end || _site.HasExited)
						throw new Exception("The site did not start");
				}
		}

		public void Dispose()
		{
			// Sends TERM to the site, then waits up to 30 seconds for it before deleting the
			// store.
			Process.Start("kill", "-TERM " + _site.Id).WaitForExit();
			_site.WaitForExit(30000);
			File.Delete(Store);
		}
	}

	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<SiteFixture>
	{
	}

	// Each test starts from the sample store and a new browser session.
	[Collection("Site")]
	public abstract class SiteTest
	{
		protected readonly SiteFixture Site;
		protected readonly HttpClient Http;
		protected string Page;
		protected Uri PageUrl;

		protected SiteTest(SiteFixture site)
		{
			Site = site;
			// Resets the running site's store to the sample data, and points this process at the
			// same file so library calls in the test see what the site sees.
			File.Copy(Path.Combine(StoreTest.Root, "stubs", "ads-store.xml"), site.Store, true);
			Environment.SetEnvironmentVariable("ADS_STORE", site.Store);
			// A new cookie container per test starts a new session.
			Http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:" + site.Port + "/") };
		}

		protected string Get(string url)
		{
			return Read(Http.GetAsync(url).Result);
		}

		// Posts the current page's form back as a browser would (hidden and text fields, checked
		// boxes, selected options), with the given name/value pairs changed; a null value leaves
		// the field out.
		protected string PostBack(params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(Page, @"<input[^>]*>", RegexOptions.IgnoreCase))
			{
				string type = Attr(m.Value, "type").ToLower();
				// Unchecked boxes are left out, as a browser does; a checked box or radio with no
				// value posts "on".
				if (type == "hidden" || type == "text" || ((type == "checkbox" || type == "radio") && m.Value.Contains("checked")))
					form[Attr(m.Value, "name")] = type == "checkbox" || type == "radio" ? (Attr(m.Value, "value") == "" ? "on" : Attr(m.Value, "value")) : Attr(m.Value, "value");
			}
			foreach (Match m in Regex.Matches(Page, @"<select[^>]*>.*?</select>", RegexOptions.Singleline))
			{
				// A select with no selected option posts its first option's value.
				Match o = Regex.Match(m.Value, @"<option[^>]*selected[^>]*>");
				form[Attr(m.Value, "name")] = Attr(o.Success ? o.Value : Regex.Match(m.Value, "<option[^>]*>").Value, "value");
			}
			// Fields must come in name/value pairs; a null value removes that field.
			for (int i = 0; i < fields.Length; i += 2)
				if (fields[i + 1] == null)
					form.Remove(fields[i]);
				else
					form[fields[i]] = fields[i + 1];
			// The action is HTML-decoded and resolved against the current page URL, so relative
			// actions post to the right page.
			string action = WebUtility.HtmlDecode(Regex.Match(Page, @"<form[^>]*action=""([^""]*)""").Groups[1].Value);
			return Read(Http.PostAsync(new Uri(PageUrl, action), new FormUrlEncodedContent(form)).Result);
		}

		private string Read(HttpResponseMessage response)
		{
			Page = response.Content.ReadAsStringAsync().Result;
			// RequestUri is the last request after redirects, so PageUrl shows where the page
			// actually came from.
			PageUrl = response.RequestMessage.RequestUri;
			// Page is stored before the assert, so a failure message includes the page body.
			Assert.True(response.IsSuccessStatusCode, PageUrl + ": " + response.StatusCode + "\n" + Page);
			return Page;
		}

		// Group 1 of each match of the pattern in the page, comma-separated: the names or IDs a grid lists.
		protected static string Listed(string page, string pattern)
		{
			List<string> found = new List<string>();
			foreach (Match m in Regex.Matches(page, pattern))
				found.Add(m.Groups[1].Value);
			return string.Join(",", found);
		}

		protected static string Attr(string tag, string name)
		{
			// The leading whitespace stops a short name from matching the end of a longer
			// attribute; a missing attribute gives "".
			Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
			return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : "";
		}
	}
}
