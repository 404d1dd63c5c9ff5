// Stand-in for the deployment controller reached through WMI (namespace root\microsoftADS).
// The controller is a server that commands other machines and is not rebuilt: these are the
// System.Management types and members that the library calls, serving the controller's classes
// from the plain XML file named by ADS_STORE (see AdsStore.cs). Under Mono the framework's own
// System.Management throws NotImplementedException.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace System.Management
{
	public class ConnectionOptions
	{
		public string Username { get; set; }
		public string Password { get; set; }
	}

	public class ManagementScope
	{
		public ManagementScope(string path)
		{
			Path = path;
			Options = new ConnectionOptions();
		}

		public string Path { get; private set; }
		public ConnectionOptions Options { get; set; }
	}

	public class ManagementPath
	{
		public ManagementPath(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public override string ToString()
		{
			return Path;
		}
	}

	public class ObjectGetOptions
	{
	}

	public class InvokeMethodOptions
	{
	}

	public class ObjectQuery
	{
		public ObjectQuery(string query)
		{
			QueryString = query;
		}

		public string QueryString { get; set; }
	}

	/// <summary>
	/// A bag of named values: an instance's properties, or a method's parameters.
	/// </summary>
	public class ManagementBaseObject
	{
		internal Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public virtual object this[string propertyName]
		{
			get
			{
				object v;
				return _values.TryGetValue(propertyName, out v) ? v : null;
			}
			set { _values[propertyName] = value; }
		}
	}

	/// <summary>
	/// An instance of a controller class: bound to a path (fetched on first use; a missing
	/// instance throws) or new from ManagementClass.CreateInstance.
	/// </summary>
	public class ManagementObject : ManagementBaseObject
	{
		internal string _className;
		internal Dictionary<string, object> _pathKeys;
		private bool _fetched;

		internal ManagementObject(string className, Dictionary<string, object> values)
		{
			_className = className;
			_values = values;
			_fetched = true;
		}

		public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
		{
			_className = AdsStore.ParsePath(path.Path, out _pathKeys);
			_fetched = _pathKeys == null;
		}

		public override object this[string propertyName]
		{
			get { Fetch(); return base[propertyName]; }
			set { Fetch(); base[propertyName] = value; }
		}

		private void Fetch()
		{
			if (_fetched)
				return;
			_values = AdsStore.Get(_className, _pathKeys);
			_fetched = true;
		}

		/// <summary>
		/// Inserts the instance, or updates the stored one with the same keys.
		/// </summary>
		public void Put()
		{
			Fetch();
			_values = AdsStore.Put(_className, _values);
		}

		public void Delete()
		{
			Fetch();
			AdsStore.Delete(_className, _values);
		}

		public ManagementBaseObject GetMethodParameters(string methodName)
		{
			return new ManagementBaseObject();
		}

		public virtual ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
		{
			Fetch();
			return AdsStore.Invoke(_className, _values, methodName, inParameters ?? new ManagementBaseObject());
		}

		public ManagementObjectCollection GetRelated(string relatedClass)
		{
			Fetch();
			return new ManagementObjectCollection(AdsStore.GetRelated(_className, _values, relatedClass));
		}
	}

	public class ManagementClass : ManagementObject
	{
		public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
			: base(scope, path, options)
		{
		}

		/// <summary>
		/// An empty instance of this class.
		/// </summary>
		public ManagementObject CreateInstance()
		{
			return new ManagementObject(_className, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Invokes a static method of the class.
		/// </summary>
		public override ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
		{
			return AdsStore.Invoke(_className, null, methodName, inParameters ?? new ManagementBaseObject());
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		private List<ManagementObject> _objects;

		internal ManagementObjectCollection(List<ManagementObject> objects)
		{
			_objects = objects;
		}

		public int Count { get { return _objects.Count; } }

		public IEnumerator GetEnumerator()
		{
			return _objects.GetEnumerator();
		}
	}

	public class ManagementObjectSearcher
	{
		private ObjectQuery _query;

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
			_query = query;
		}

		public ManagementObjectCollection Get()
		{
			return new ManagementObjectCollection(AdsStore.Query(_query.QueryString));
		}
	}

	/// <summary>
	/// Converts between DateTime and DMTF datetime strings (yyyyMMddHHmmss.ffffff+UUU, UUU the
	/// offset from UTC in minutes).
	/// </summary>
	public static class ManagementDateTimeConverter
	{
		public static string ToDmtfDateTime(DateTime date)
		{
			if (date.Kind == DateTimeKind.Utc)
				date = date.ToLocalTime();
			int offset = (int)TimeZoneInfo.Local.GetUtcOffset(date).TotalMinutes;
			return date.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + (offset < 0 ? "-" : "+") +
				Math.Abs(offset).ToString("000", CultureInfo.InvariantCulture);
		}

		public static DateTime ToDateTime(string dmtfDate)
		{
			DateTime local = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
			int offset = 0;
			if (dmtfDate.Length >= 25)
				offset = int.Parse(dmtfDate.Substring(21, 4), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
			return DateTime.SpecifyKind(local.AddMinutes(-offset), DateTimeKind.Utc).ToLocalTime();
		}
	}
}
