// Stand-in for the deployment controller: its classes kept in one plain XML file named by the
// environment variable ADS_STORE, read on every call and written back after every change, so a
// test or a try can prepare or change the controller's state by editing the file. Jobs do not
// progress by themselves: nothing runs on devices here.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Management
{
	internal static class AdsStore
	{
		private class ClassDef
		{
			public string[] Keys;
			public Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			public ClassDef(string keys, string props)
			{
				Keys = keys.Split(',');
				foreach (string p in (keys + "," + props).Split(','))
				{
					string[] nt = p.Split(':');
					Types[nt[0]] = nt.Length > 1 ? nt[1] : "s";
				}
				for (int i = 0; i < Keys.Length; i++)
					Keys[i] = Keys[i].Split(':')[0];
			}

			public string Canonical(string name)
			{
				foreach (string n in Types.Keys)
					if (string.Compare(n, name, true) == 0)
						return n;
				return null;
			}
		}

		// Property types: s string, b bool, u32, u64, dt DMTF datetime, bin bytes (base64).
		private static readonly Dictionary<string, ClassDef> Classes = new Dictionary<string, ClassDef>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Devices", new ClassDef("Name", "Description,Control:b,AdminIPAddr,CurrentJobID:u64,JobTemplate,State:u32,LastDiscoveryTime:dt,ADSService:u32") },
			{ "DeviceHWAddrs", new ClassDef("DeviceName,Type:u32", "HWAddr") },
			{ "DeviceVariables", new ClassDef("Name,DeviceName,Namespace", "Value,Attribute:u32") },
			{ "ImageVariables", new ClassDef("Name,ImageName,Namespace", "Value,Attribute:u32") },
			{ "ServiceVariables", new ClassDef("Name,DeviceName,Type:u32,Namespace", "Value,Attribute:u32") },
			{ "Images", new ClassDef("Name", "Description,SourcePath") },
			{ "Jobs", new ClassDef("JobID:u64", "ParentJobID:u64,State:u32,Description,Command,Parameters,TargetName,TargetType:u32,ExitCode:u32,Owner,StartTime:dt,EndTime:dt,Delivery:u32,JobWillReboot:b,Output,Error") },
			{ "JobTemplates", new ClassDef("Name", "Description,Command,Parameters,TargetName,TargetType:u32,Delivery:u32,JobWillReboot:b,SecurityDescriptor:bin") },
			{ "Services", new ClassDef("Type:u32,DeviceName", "Description") },
			{ "Sets", new ClassDef("Name", "Description") },
		};

		private const uint Running = 3, Stopped = 8, TargetDevice = 1, TargetSet = 2;

		// A new template's descriptor: owner BUILTIN\Administrators, who also get full control.
		private const string DefaultDescriptor = "O:BAG:BAD:(A;;0xf0007;;;BA)";

		private static readonly object Lock = new object();

		#region The file

		private static string FileName
		{
			get
			{
				string name = Environment.GetEnvironmentVariable("ADS_STORE");
				return string.IsNullOrEmpty(name) ? Path.Combine(Path.GetTempPath(), "ads-store.xml") : name;
			}
		}

		private static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			if (!File.Exists(FileName))
			{
				doc.LoadXml("<adsStore><Services Type=\"1\" DeviceName=\"ADSCONTROLLER\" Description=\"ADS Controller\" /></adsStore>");
				Save(doc);
				return doc;
			}
			doc.Load(FileName);
			return doc;
		}

		private static void Save(XmlDocument doc)
		{
			string tmp = FileName + ".tmp";
			doc.Save(tmp);
			if (File.Exists(FileName))
				File.Replace(tmp, FileName, null);
			else
				File.Move(tmp, FileName);
		}

		/// <summary>
		/// Runs a read-modify-write of the store under the lock.
		/// </summary>
		private static T Change<T>(Func<XmlDocument, T> change)
		{
			lock (Lock)
			{
				XmlDocument doc = Load();
				T result = change(doc);
				Save(doc);
				return result;
			}
		}

		private static T Read<T>(Func<XmlDocument, T> read)
		{
			lock (Lock)
				return read(Load());
		}

		#endregion

		#region Values

		private static ClassDef Def(string className)
		{
			ClassDef def;
			if (className == null || !Classes.TryGetValue(className, out def))
				throw new Exception("Invalid class " + className);
			return def;
		}

		private static string Attr(XmlElement e, string name)
		{
			foreach (XmlAttribute a in e.Attributes)
				if (string.Compare(a.Name, name, true) == 0)
					return a.Value;
			return null;
		}

		/// <summary>
		/// Converts a value written by a caller (or read from the file) to the property's type.
		/// </summary>
		private static object Convert(string type, object value)
		{
			if (value == null)
				return null;
			string s = value as string;
			switch (type)
			{
				case "b": return s != null ? (s == "1" || bool.Parse(s)) : System.Convert.ToBoolean(value);
				case "u32": return s != null ? uint.Parse(s, CultureInfo.InvariantCulture) : System.Convert.ToUInt32(value);
				case "u64": return s != null ? ulong.Parse(s, CultureInfo.InvariantCulture) : System.Convert.ToUInt64(value);
				case "dt": return value is DateTime ? ManagementDateTimeConverter.ToDmtfDateTime((DateTime)value) : s;
				case "bin": return s != null ? System.Convert.FromBase64String(s) : value;
				default: return value.ToString();
			}
		}

		private static string ToText(object value)
		{
			if (value is bool)
				return (bool)value ? "true" : "false";
			if (value is byte[])
				return System.Convert.ToBase64String((byte[])value);
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// An element's properties, typed; numbers and flags that are not stored read as 0/false.
		/// </summary>
		private static Dictionary<string, object> Values(XmlElement e)
		{
			ClassDef def = Def(e.Name);
			Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, string> p in def.Types)
			{
				object v = Convert(p.Value, Attr(e, p.Key));
				if (v == null && p.Value == "b")
					v = false;
				else if (v == null && p.Value == "u32")
					v = 0u;
				else if (v == null && p.Value == "u64")
					v = 0ul;
				values[p.Key] = v;
			}
			if (e.Name == "Devices")
				values["CurrentJobID"] = CurrentJobID(e.OwnerDocument, (string)values["Name"]);
			if (e.Name == "JobTemplates" && values["SecurityDescriptor"] == null)
				values["SecurityDescriptor"] = DefaultDescriptorBytes();
			return values;
		}

		private static byte[] DefaultDescriptorBytes()
		{
			System.Security.AccessControl.RawSecurityDescriptor sd = new System.Security.AccessControl.RawSecurityDescriptor(DefaultDescriptor);
			byte[] data = new byte[sd.BinaryLength];
			sd.GetBinaryForm(data, 0);
			return data;
		}

		/// <summary>
		/// A device's current job is its running device job, if any.
		/// </summary>
		private static ulong CurrentJobID(XmlDocument doc, string device)
		{
			ulong id = 0;
			foreach (XmlElement j in doc.DocumentElement.SelectNodes("Jobs"))
			{
				Dictionary<string, object> v = Values(j);
				if ((uint)v["State"] == Running && (uint)v["TargetType"] == TargetDevice && Same(v["TargetName"], device))
					id = Math.Max(id, (ulong)v["JobID"]);
			}
			return id;
		}

		private static bool Same(object a, object b)
		{
			if (a is string || b is string)
				return string.Compare(System.Convert.ToString(a, CultureInfo.InvariantCulture), System.Convert.ToString(b, CultureInfo.InvariantCulture), true) == 0;
			return Equals(a, b);
		}

		private static void Write(XmlElement e, Dictionary<string, object> values)
		{
			ClassDef def = Def(e.Name);
			foreach (KeyValuePair<string, object> p in values)
			{
				string name = def.Canonical(p.Key);
				if (name == null)
					throw new Exception("Invalid property " + p.Key);
				if (e.Name == "Devices" && name == "CurrentJobID")
					continue;
				foreach (XmlAttribute a in e.Attributes)
					if (string.Compare(a.Name, name, true) == 0 && a.Name != name)
					{
						e.Attributes.Remove(a);
						break;
					}
				object v = Convert(def.Types[name], p.Value);
				if (v == null)
					e.RemoveAttribute(name);
				else
					e.SetAttribute(name, ToText(v));
			}
		}

		#endregion

		#region Paths and lookups

		private static readonly Regex KeyPair = new Regex(@"\G\s*(\w+)\s*=\s*(?:'((?:\\.|[^'\\])*)'|""((?:\\.|[^""\\])*)""|([^,]*))\s*(,|$)");

		/// <summary>
		/// Parses Class or Class.Key='v',Key2=n; the keys are null for a class path.
		/// </summary>
		internal static string ParsePath(string path, out Dictionary<string, object> keys)
		{
			keys = null;
			int colon = path.LastIndexOf(':');
			if (colon >= 0 && path.IndexOf('.') > colon)
				path = path.Substring(colon + 1);
			int dot = path.IndexOf('.');
			if (dot < 0)
				return path.Trim();
			keys = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			string rest = path.Substring(dot + 1);
			int at = 0;
			while (at < rest.Length)
			{
				Match m = KeyPair.Match(rest, at);
				if (!m.Success || m.Length == 0)
					throw new Exception("Invalid object path " + path);
				string v = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value.Trim();
				keys[m.Groups[1].Value] = Regex.Replace(v, @"\\(.)", "$1");
				at += m.Length;
			}
			return path.Substring(0, dot).Trim();
		}

		private static bool Matches(XmlElement e, ClassDef def, IDictionary<string, object> keys)
		{
			foreach (string k in def.Keys)
			{
				object want;
				if (!keys.TryGetValue(k, out want))
					return false;
				object have = Convert(def.Types[k], Attr(e, k)) ?? Convert(def.Types[k], def.Types[k] == "s" ? "" : "0");
				object w = Convert(def.Types[k], want) ?? "";
				if (!Same(have, w))
					return false;
			}
			return true;
		}

		private static XmlElement Find(XmlDocument doc, string className, IDictionary<string, object> keys)
		{
			ClassDef def = Def(className);
			foreach (XmlElement e in Instances(doc, className))
				if (Matches(e, def, keys))
					return e;
			return null;
		}

		private static IEnumerable<XmlElement> Instances(XmlDocument doc, string className)
		{
			foreach (XmlNode n in doc.DocumentElement.ChildNodes)
				if (n is XmlElement && string.Compare(n.Name, className, true) == 0)
					yield return (XmlElement)n;
		}

		private static Dictionary<string, object> NameKey(object name)
		{
			return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "Name", name } };
		}

		private static XmlElement Need(XmlDocument doc, string className, IDictionary<string, object> keys)
		{
			XmlElement e = Find(doc, className, keys);
			object device;
			// A service path with an empty DeviceName names the controller's service of that type.
			if (e == null && string.Compare(className, "Services", true) == 0 && keys.TryGetValue("DeviceName", out device) && Same(device, ""))
				foreach (XmlElement s in Instances(doc, "Services"))
					if (e == null && Same(Values(s)["Type"], Convert("u32", keys["Type"])))
						e = s;
			// A missing object raises a plain Exception here, whereas System.Management reports it
			// as a ManagementException with ManagementStatus.NotFound.
			if (e == null)
				throw new Exception("Not found");
			return e;
		}

		internal static Dictionary<string, object> Get(string className, Dictionary<string, object> keys)
		{
			return Read(doc => Values(Need(doc, className, keys)));
		}

		internal static Dictionary<string, object> Put(string className, Dictionary<string, object> values)
		{
			return Change(doc =>
			{
				ClassDef def = Def(className);
				XmlElement e = Find(doc, className, values);
				if (e == null)
				{
					foreach (string k in def.Keys)
						if (!values.ContainsKey(k) || values[k] == null)
							throw new Exception("Invalid object: the key " + k + " is not set");
					e = doc.CreateElement(className);
					doc.DocumentElement.AppendChild(e);
				}
				Write(e, values);
				return Values(e);
			});
		}

		internal static void Delete(string className, Dictionary<string, object> values)
		{
			Change(doc =>
			{
				XmlElement e = Need(doc, className, values);
				if (e.Name == "Jobs")
					DeleteJob(doc, (ulong)Values(e)["JobID"]);
				else
					e.ParentNode.RemoveChild(e);
				if (e.Name == "Devices")
				{
					string name = (string)values["Name"];
					foreach (XmlElement m in doc.SelectNodes("/adsStore/Sets/Member"))
						if (Same(m.InnerText, name))
							m.ParentNode.RemoveChild(m);
					foreach (XmlElement o in doc.DocumentElement.SelectNodes("DeviceHWAddrs|DeviceVariables"))
						if (Same(Attr(o, "DeviceName"), name))
							o.ParentNode.RemoveChild(o);
				}
				return true;
			});
		}

		private static void DeleteJob(XmlDocument doc, ulong id)
		{
			foreach (XmlElement j in doc.DocumentElement.SelectNodes("Jobs"))
			{
				Dictionary<string, object> v = Values(j);
				if ((ulong)v["ParentJobID"] == id && (ulong)v["JobID"] != id)
					DeleteJob(doc, (ulong)v["JobID"]);
			}
			foreach (XmlElement j in doc.DocumentElement.SelectNodes("Jobs"))
				if ((ulong)Values(j)["JobID"] == id)
					j.ParentNode.RemoveChild(j);
		}

		internal static List<ManagementObject> GetRelated(string className, Dictionary<string, object> values, string relatedClass)
		{
			return Read(doc =>
			{
				List<ManagementObject> result = new List<ManagementObject>();
				XmlElement e = Need(doc, className, values);
				foreach (XmlElement d in doc.DocumentElement.SelectNodes("Devices"))
				{
					bool related = false;
					if (string.Compare(relatedClass, "Devices", true) != 0)
						related = false;
					else if (e.Name == "Sets")
						foreach (XmlElement m in e.SelectNodes("Member"))
							related |= Same(m.InnerText, Attr(d, "Name"));
					else if (e.Name == "JobTemplates")
						related = Same(Attr(d, "JobTemplate") ?? "", values["Name"]);
					if (related)
						result.Add(new ManagementObject("Devices", Values(d)));
				}
				return result;
			});
		}

		#endregion

		#region WQL

		/// <summary>
		/// Only "SELECT * FROM Class" with an optional WHERE is accepted. WQL also allows a list of
		/// properties, and such a query is rejected here as invalid.
		/// </summary>
		private static readonly Regex Select = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.*?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex Token = new Regex(@"\G\s*(?:(?<s>'(?:\\.|''|[^'\\])*')|(?<s>""(?:\\.|""""|[^""\\])*"")|(?<op><=|>=|<>|!=|=|<|>)|(?<w>[\w.+-]+))");

		private class Condition
		{
			public string Property, Operator, Literal;
		}

		private static List<Condition> ParseWhere(string where)
		{
			List<string> tokens = new List<string>();
			int at = 0;
			while (at < where.Length && where.Substring(at).Trim() != "")
			{
				Match m = Token.Match(where, at);
				if (!m.Success)
					throw new Exception("Invalid query near " + where.Substring(at));
				tokens.Add(m.Groups["s"].Success ? m.Groups["s"].Value : m.Groups["op"].Success ? m.Groups["op"].Value : m.Groups["w"].Value);
				at += m.Length;
			}
			List<Condition> conditions = new List<Condition>();
			// Conditions must come in groups of three tokens joined only by AND. WQL's OR, NOT and
			// parentheses, which real WMI accepts, make the query invalid here.
			for (int i = 0; i < tokens.Count; i += 4)
			{
				if (i + 2 >= tokens.Count || (i + 3 < tokens.Count && string.Compare(tokens[i + 3], "AND", true) != 0))
					throw new Exception("Invalid query: " + where);
				conditions.Add(new Condition { Property = tokens[i], Operator = tokens[i + 1].ToUpperInvariant(), Literal = tokens[i + 2] });
			}
			return conditions;
		}

		private static string Unquote(string literal)
		{
			if (literal.Length < 2 || (literal[0] != '\'' && literal[0] != '"'))
				return literal;
			string q = literal.Substring(0, 1);
			string body = literal.Substring(1, literal.Length - 2).Replace(q + q, q);
			return Regex.Replace(body, @"\\(.)", "$1");
		}

		private static DateTime ToTime(string s)
		{
			if (Regex.IsMatch(s, @"^\d{14}\.\d{6}[+-]\d{3}$"))
				return ManagementDateTimeConverter.ToDateTime(s);
			return DateTime.Parse(s, CultureInfo.InvariantCulture);
		}

		private static bool Test(Condition c, ClassDef def, Dictionary<string, object> values)
		{
			string name = def.Canonical(c.Property);
			if (name == null)
				throw new Exception("Invalid query: no property " + c.Property);
			object have = values[name];
			string literal = Unquote(c.Literal);
			// A property with no value fails every condition. As a result, WQL's "IS NULL" never
			// matches here, and "IS" against a property that has a value throws as an unknown
			// operator.
			if (have == null)
				return false;
			int cmp;
			switch (def.Types[name])
			{
				case "u32":
				case "u64":
					cmp = System.Convert.ToDecimal(have).CompareTo(decimal.Parse(literal, CultureInfo.InvariantCulture));
					break;
				case "b":
					cmp = ((bool)have).CompareTo(literal == "1" || (literal != "0" && bool.Parse(literal)));
					break;
				case "dt":
					cmp = ToTime((string)have).ToUniversalTime().CompareTo(ToTime(literal).ToUniversalTime());
					break;
				default:
					// LIKE maps only % and _ to wildcards. WQL's [ ] and [^ ] character ranges,
					// which WMI supports, are escaped here and match only literally.
					if (c.Operator == "LIKE")
					{
						string pattern = "^" + Regex.Escape(literal).Replace("%", ".*").Replace("_", ".") + "$";
						return Regex.IsMatch(have.ToString(), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
					}
					cmp = string.Compare(have.ToString(), literal, StringComparison.OrdinalIgnoreCase);
					break;
			}
			switch (c.Operator)
			{
				case "=": case "LIKE": return cmp == 0;
				case "<>": case "!=": return cmp != 0;
				case "<": return cmp < 0;
				case "<=": return cmp <= 0;
				case ">": return cmp > 0;
				case ">=": return cmp >= 0;
			}
			throw new Exception("Invalid query operator " + c.Operator);
		}

		internal static List<ManagementObject> Query(string query)
		{
			Match m = Select.Match(query);
			if (!m.Success)
				throw new Exception("Invalid query " + query);
			string className = m.Groups[1].Value;
			ClassDef def = Def(className);
			List<Condition> conditions = m.Groups[2].Success ? ParseWhere(m.Groups[2].Value) : new List<Condition>();
			return Read(doc =>
			{
				List<ManagementObject> result = new List<ManagementObject>();
				foreach (XmlElement e in Instances(doc, className))
				{
					Dictionary<string, object> values = Values(e);
					if (conditions.TrueForAll(c => Test(c, def, values)))
						result.Add(new ManagementObject(e.Name, values));
				}
				return result;
			});
		}

		#endregion

		#region Methods

		private static ManagementBaseObject Out(string name, object value)
		{
			ManagementBaseObject o = new ManagementBaseObject();
			o["ReturnValue"] = 0u;
			if (name != null)
				o[name] = value;
			return o;
		}

		internal static ManagementBaseObject Invoke(string className, Dictionary<string, object> values, string method, ManagementBaseObject inParams)
		{
			Def(className);
			string call = (className + "." + method).ToLowerInvariant();
			return Change(doc =>
			{
				XmlElement e = values == null ? null : Need(doc, className, values);
				switch (call)
				{
					case "devices.manage":
						e.SetAttribute("Control", System.Convert.ToUInt32(inParams["ControlFlag"]) != 0 ? "true" : "false");
						return Out(null, null);
					case "devices.setadminipaddr":
						e.SetAttribute("AdminIPAddr", (string)inParams["IPAddr"]);
						return Out(null, null);
					case "devices.execute":
					case "sets.execute":
						return Out("ReturnValue", NewJob(doc, e, (string)inParams["Description"], (string)inParams["Command"],
							(string)inParams["Parameters"], inParams["Delivery"], inParams["JobWillReboot"]));
					case "jobtemplates.execute":
						return Out("ReturnValue", ExecuteTemplate(doc, e, inParams));
					case "sets.adddevice":
					case "sets.removedevice":
						{
							Dictionary<string, object> k;
							string cls = ParsePath((string)inParams["Device"], out k);
							string device = Attr(Need(doc, cls, k), "Name");
							XmlElement member = null;
							foreach (XmlElement m in e.SelectNodes("Member"))
								if (Same(m.InnerText, device))
									member = m;
							if (call == "sets.adddevice" && member == null)
								e.AppendChild(doc.CreateElement("Member")).InnerText = device;
							else if (call == "sets.removedevice" && member != null)
								e.RemoveChild(member);
							return Out(null, null);
						}
					case "sets.rename":
						{
							string name = (string)inParams["SetName"];
							if (Find(doc, "Sets", NameKey(name)) != null)
								throw new Exception("A set named " + name + " already exists");
							e.SetAttribute("Name", name);
							return Out(null, null);
						}
					case "jobtemplates.getsecuritydescriptor":
						return Out("SecurityDescriptor", Values(e)["SecurityDescriptor"]);
					case "jobtemplates.setsecuritydescriptor":
						e.SetAttribute("SecurityDescriptor", System.Convert.ToBase64String((byte[])inParams["SecurityDescriptor"]));
						return Out(null, null);
					case "jobs.getoutput":
						{
							uint type = System.Convert.ToUInt32(inParams["OutputType"]);
							string output = ((type & 1) != 0 ? Attr(e, "Output") : "") + ((type & 2) != 0 ? Attr(e, "Error") : "");
							return Out("Output", output);
						}
					case "jobs.stop":
						StopJob(doc, e);
						return Out(null, null);
					case "images.add":
						{
							if (inParams["Name"] == null || Find(doc, "Images", NameKey(inParams["Name"])) != null)
								throw new Exception("Invalid or existing image name");
							XmlElement image = doc.CreateElement("Images");
							doc.DocumentElement.AppendChild(image);
							Write(image, new Dictionary<string, object> { { "Name", inParams["Name"] }, { "Description", inParams["Description"] }, { "SourcePath", inParams["SourcePath"] } });
							return Out(null, null);
						}
					case "images.rename":
						{
							string name = (string)inParams["imageName"];
							string old = Attr(e, "Name");
							foreach (XmlElement v in doc.DocumentElement.SelectNodes("ImageVariables"))
								if (Same(Attr(v, "ImageName"), old))
									v.SetAttribute("ImageName", name);
							e.SetAttribute("Name", name);
							return Out(null, null);
						}
					case "images.retrieve":
						{
							string source = Attr(e, "SourcePath");
							if (source == null || !File.Exists(source))
								throw new Exception("The image's source file is not available");
							File.Copy(source, (string)inParams["DestinationPath"], true);
							return Out(null, null);
						}
				}
				// An unlisted class and method pair raises a plain Exception, whereas
				// System.Management raises a ManagementException when a method cannot be invoked.
				throw new Exception("Invalid method " + className + "." + method);
			});
		}

		private static ulong NextJobID(XmlDocument doc)
		{
			ulong id = 0;
			foreach (XmlElement j in doc.DocumentElement.SelectNodes("Jobs"))
				id = Math.Max(id, (ulong)Values(j)["JobID"]);
			return id + 1;
		}

		private static ulong AddJob(XmlDocument doc, ulong parent, string targetName, uint targetType, string description,
			string command, string parameters, object delivery, object willReboot)
		{
			ulong id = NextJobID(doc);
			XmlElement job = doc.CreateElement("Jobs");
			doc.DocumentElement.AppendChild(job);
			Write(job, new Dictionary<string, object>
			{
				{ "JobID", id }, { "ParentJobID", parent }, { "State", Running }, { "Description", description },
				{ "Command", command }, { "Parameters", parameters }, { "TargetName", targetName }, { "TargetType", targetType },
				{ "Owner", Environment.UserName }, { "StartTime", DateTime.Now }, { "Delivery", delivery ?? 0u },
				{ "JobWillReboot", willReboot ?? false },
			});
			return id;
		}

		/// <summary>
		/// Starts a running job on a device, or on a set with one child job per member device.
		/// </summary>
		private static ulong NewJob(XmlDocument doc, XmlElement target, string description, string command, string parameters,
			object delivery, object willReboot)
		{
			string name = Attr(target, "Name");
			if (target.Name == "Devices")
				return AddJob(doc, 0, name, TargetDevice, description, command, parameters, delivery, willReboot);
			ulong id = AddJob(doc, 0, name, TargetSet, description, command, parameters, delivery, willReboot);
			foreach (XmlElement m in target.SelectNodes("Member"))
				AddJob(doc, id, m.InnerText, TargetDevice, description, command, parameters, delivery, willReboot);
			return id;
		}

		private static ulong ExecuteTemplate(XmlDocument doc, XmlElement template, ManagementBaseObject inParams)
		{
			Dictionary<string, object> t = Values(template);
			uint type = System.Convert.ToUInt32(inParams["TargetType"]);
			if (type != TargetDevice && type != TargetSet)
				throw new Exception("Invalid target type " + type);
			XmlElement target = Need(doc, type == TargetDevice ? "Devices" : "Sets", NameKey(inParams["TargetName"]));
			string description = (string)t["Description"];
			return NewJob(doc, target, string.IsNullOrEmpty(description) ? (string)t["Name"] : description, (string)t["Command"],
				(string)t["Parameters"], inParams["Delivery"] ?? t["Delivery"], t["JobWillReboot"]);
		}

		private static void StopJob(XmlDocument doc, XmlElement job)
		{
			Dictionary<string, object> v = Values(job);
			if ((uint)v["State"] == Running)
			{
				job.SetAttribute("State", Stopped.ToString());
				job.SetAttribute("EndTime", ManagementDateTimeConverter.ToDmtfDateTime(DateTime.Now));
			}
			foreach (XmlElement j in doc.DocumentElement.SelectNodes("Jobs"))
			{
				Dictionary<string, object> c = Values(j);
				if ((ulong)c["ParentJobID"] == (ulong)v["JobID"] && (ulong)c["JobID"] != (ulong)v["JobID"])
					StopJob(doc, j);
			}
		}

		#endregion
	}
}
