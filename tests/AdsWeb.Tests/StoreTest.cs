using System;
using System.IO;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdsWeb.Tests
{
	// Each test runs the library against its own copy of the sample controller store.
	public abstract class StoreTest : IDisposable
	{
		protected readonly string Store;

		protected StoreTest()
		{
			Store = Path.Combine(Path.GetTempPath(), "ads-test-" + Guid.NewGuid().ToString("N") + ".xml");
			File.Copy(Path.Combine(Root, "stubs", "ads-store.xml"), Store);
			Environment.SetEnvironmentVariable("ADS_STORE", Store);
		}

		public static string Root
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "AdsWeb.sln")))
					dir = Path.GetDirectoryName(dir.TrimEnd('/'));
				return dir;
			}
		}

		// Changes the store as a try would, by editing the file.
		public static void Edit(string store, string xpath, string attribute, string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(store);
			((XmlElement)doc.SelectSingleNode(xpath)).SetAttribute(attribute, value);
			doc.Save(store);
		}

		public void Dispose()
		{
			File.Delete(Store);
		}
	}
}
