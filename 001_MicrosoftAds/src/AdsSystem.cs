using System;
using System.Management;
using Microsoft.Win32;

namespace Microsoft.Ads
{
	/// <summary>
	/// Static entry point for the controller: host name, WMI scopes and the controller Service are
	/// each cached in static fields for the life of the process.
	/// </summary>
	public class AdsSystem
	{
		public const string SYSTEM_REG_KEY = @"Software\Microsoft\AdsWeb";
		
		public AdsSystem()
		{

		}

		/// <summary>
		/// Gets the System ADS Scope. If this is the first time running this program, check to see if an AdsController has been
		/// been specified. If not, it will default to the PC the program is running on. 
		/// </summary>
		public static ManagementScope AdsScope
		{
			get
			{
				string adsuser;
				string adspassword;

				// See if its already running
				if (_adsConnection != null)
					return _adsConnection;

				// Initial Setup may be required, if not controller has been specified...
				if (AdsController == null)
					return null;

				// The scope is cached before credentials are applied, so later changes to the
				// registry values or to AdsController do not reach an already built connection.
				_adsConnection = new ManagementScope(string.Format(@"\\{0}\root\microsoftADS", AdsController));

				adsuser = (string)GetRegistryValue("UserName");
				adspassword = (string)GetRegistryValue("Password");

				// A missing registry value leaves the scope option unset rather than setting it to
				// null, so the WMI default for that option stays in effect.
				if (adsuser != null)
					_adsConnection.Options.Username = adsuser;
				if (adspassword != null)
					_adsConnection.Options.Password = adspassword;

				return _adsConnection;
			}
		}
		/// <summary>
		/// Unlike AdsScope, this builds a fresh scope on every call and targets the root namespace
		/// of the same controller with the same registry credentials.
		/// </summary>
		public static ManagementScope GetRootScope()
		{
			string adsuser;
			string adspassword;

			// Initial Setup may be required, if not controller has been specified...
			if (AdsController == null)
				return null;

			ManagementScope tmpScope = new ManagementScope(string.Format(@"\\{0}\root", AdsController));
			adsuser = (string)GetRegistryValue("UserName");
			adspassword = (string)GetRegistryValue("Password");

			if (adsuser != null)
				tmpScope.Options.Username = adsuser;
			if (adspassword != null)
				tmpScope.Options.Password = adspassword;

			return tmpScope;
		}

		/// <summary>
		/// Gets the AdsController name
		/// </summary>
		public static string AdsController
		{
			get
			{
				// The registry is read only while the cached name is null. If the key exists but
				// has no AdsController value, the name stays null and every later call reads the
				// registry again.
				if (_adsController == null)
				{
					RegistryKey key = Registry.LocalMachine.OpenSubKey(SYSTEM_REG_KEY);
					if (key != null)
					{
						// The fallback to the local machine name applies only when the key itself
						// is missing, not when the value is absent, so AdsScope can still return
						// null.
						_adsController = (string)key.GetValue("AdsController");
						key.Close();
					}
					else
						_adsController = Environment.MachineName;
				}

				return _adsController;
			}
			set
			{
				// Setting this after AdsScope has been built does not rebuild the cached scope.
				_adsController = value;
			}
		}

		/// <summary>
		/// Returns a Service object for interfacing to the ADS Controller
		/// </summary>
		public static Service ControllerService
		{
			get
			{
				// Look to see if its already initialized
				if (_controller != null)
					return _controller;

				ServiceCollection serviceColl;

				// Load the Services collection and find the right one
				serviceColl = ServiceCollection.Load();
				// The first Controller entry from a full service load is cached; if none is found,
				// null is cached and the collection is loaded again on the next call.
				_controller = serviceColl[Service.ServiceType.Controller];
				return _controller;
			}
		}

		/// <summary>
		/// Escapes a value for use inside a quoted WQL string literal
		/// </summary>
		internal static string EscapeWql(string value)
		{
			if (value == null)
				return null;

			// Backslashes are doubled before quotes are escaped so the escape added for a quote is
			// not doubled again. Example: a'b\c becomes a\'b\\c.
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Opens and closes the key on every call and returns null when the key or the value is
		/// missing.
		/// </summary>
		private static object GetRegistryValue(string name)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(SYSTEM_REG_KEY);
			object ret = null;
			if (key != null)
			{
				ret = key.GetValue(name);
				key.Close();
			}

			return ret;
		}

		private static string _adsController = null;
		private static ManagementScope _adsConnection = null;
		private static Service _controller = null;
	}
}
