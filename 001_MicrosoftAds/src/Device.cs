using System;
using System.Collections;
using System.Management;
using System.Text.RegularExpressions;

namespace Microsoft.Ads
{
	//
	// Device class
	//
	#region DeviceCollection

	/// <summary>
	/// Represents a collection of Device objects. This class creates the collection of Device
	/// objects managed by the WMI Provider ****.
	/// </summary>
	public class DeviceCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the DeviceCollection class with the specified parameters.
		/// </summary>
		public DeviceCollection()
		{		
		}

		/// <summary>
		/// Adds a Device object to the collection.
		/// <param name="Device">The Device to add to the collection specified as a Device.</param>
		/// </summary>
		public void Add(Device Device)
		{
			this.List.Add(Device); 
		}

		/// <summary>
		/// Removes the specified Device from the collection.
		/// <param name="Device">The Device to remove from the collection as a Device.</param>
		/// </summary>
		public void Remove(Device Device)
		{
			this.List.Remove(Device); 
		}

		/// <summary>
		/// Gets the Device at the specified position within the collection.
		/// <param name="index">The zero-based position of the Device to retrieve from the collection.</param>
		/// </summary>
		public virtual Device this[int index]
		{
			get 
			{ 
				return (Device)(List[index]); 
			}
		}
		public virtual Device this[string name]
		{
			get
			{
				// The name match ignores case and returns the first device found, or null if there
				// is none.
				foreach(Device device in List)
					if (String.Compare(device.Name, name, true) == 0)
						return device;
				return null;
			}
		}
		public static DeviceCollection LoadAll()
		{
			try
			{
				String strQuery = "SELECT * FROM Devices";
			
				ManagementObjectSearcher MyEnum
					= new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(strQuery));

				DeviceCollection deviceColl = new DeviceCollection();
				foreach (ManagementObject Device in MyEnum.Get())
					deviceColl.Add(Microsoft.Ads.Device.FromManagementObject(Device));
				
				return deviceColl;
			}
			catch (Exception ex)
			{
				// Any failure is wrapped with the original kept as the inner exception.
				throw new Exception("Error loading devices.", ex);
			}
		}

		public static DeviceCollection Load(string whereClause)
		{
			try
			{
				String strQuery = "SELECT * FROM Devices";
				// Both null and an empty clause give the unfiltered query. A non-empty clause is
				// appended as it stands, so the caller must escape any literals in it.
				if (whereClause != null && whereClause != "")
					strQuery += " WHERE " + whereClause;
				
				ManagementObjectSearcher MyEnum
					= new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(strQuery));

				DeviceCollection deviceColl = new DeviceCollection();
				foreach (ManagementObject Device in MyEnum.Get())
					deviceColl.Add(Microsoft.Ads.Device.FromManagementObject(Device));
				
				return deviceColl;
			}
			catch (Exception ex)
			{
				throw new Exception("Error loading devices.", ex);
			}
		}
	}

	/// <summary>
	/// Represents a single Device instance. This class is a wrapper around the WMI system running
	/// on Windows...
	/// </summary>
	public class Device
	{
		//
		// Private variables
		//
		private string					_name;
		private string					_description;
		internal DeviceState			_state;
		internal DateTime				_lastDiscovery;
		internal bool					_control;
		internal string					_adminIPAddr;
		internal string					_jobTemplate;
		internal UInt64					_currentJobID;
		/// <summary>
		/// Both collections are loaded lazily on first access and never refreshed, so changes made
		/// through other instances are not seen.
		/// </summary>
		internal DeviceVariableCollection		_variables;
		internal DeviceHWAddrCollection	_hwAddr;

		/// <summary>
		/// Default constructor...
		/// </summary>
		public Device() { _name = null; }

		/// <summary>
		/// Constructor for simply specifying the Name of the device
		/// </summary>
		public Device(string name) { _name = name; }

		//
		// Property accessors
		//

		/// <summary>
		/// Gets the device name
		/// </summary>
		public string Name { get { return _name; } }

		/// <summary>
		/// Gets/Sets the device description
		/// </summary>
		public string Description { get { return _description;} set { _description = value; } }

		/// <summary>
		/// Gets the Device Variables collection. If the device is a new object, then it will return 
		/// an empty collection.
		/// </summary>
		public DeviceVariableCollection Variables
		{
			get
			{
				// See if its already been loaded
				if (_variables != null)
					return _variables;

				// Let's load it...
				_variables = DeviceVariableCollection.Load(this);
				return _variables;
			}
		}

		/// <summary>
		/// Gets the Device HW Address collection...
		/// </summary>
		public DeviceHWAddrCollection HWAddrs
		{
			get
			{
				// See if its already been loaded
				if (_hwAddr != null)
					return _hwAddr;

				// Let's load it...
				_hwAddr = DeviceHWAddrCollection.Load(this);
				return _hwAddr;
			}
		}
		
		/// <summary>
		/// Gets the administration IP address of this device
		/// </summary>
		public string AdminIPAddr { get { return _adminIPAddr; } }

		/// <summary>
		/// Gets whether this device is managed or not. 
		/// </summary>
		public bool Control { get { return _control; } }

		/// <summary>
		/// Gets the connection state of this device.
		/// </summary>
		public DeviceState State { get { return _state; } }

		/// <summary>
		/// Gets a description of this device's state (a more descriptive version of the state property)
		/// </summary>
		public string StateDescription
		{
			get
			{
				// A running job takes precedence over the connection state, so a busy device
				// reports Busy whatever its State is.
				if (	(CurrentJobID > 0) 
					)
					return "Busy";

				if (State == DeviceState.Windows)
					return "Connected to Windows";
				if (State == DeviceState.Deployment)
					return "Connected to DA";
				return State.ToString();
			}
		}

		/// <summary>
		/// Gets the current job execution ID this device is executing. If the device is currently working on a
		/// job, this value will be > 0.
		/// </summary>
		public UInt64 CurrentJobID { get { return _currentJobID; } }

		/// <summary>
		/// Gets the timestamp of the last device discovery of this device
		/// </summary>
		public DateTime LastDiscoveryTime { get { return _lastDiscovery; } }

		/// <summary>
		/// Gets or sets the job template to use whenever a WDS client is discovered
		/// and being matched to this device.
		/// </summary>
		public string JobTemplate
		{
			get { return _jobTemplate; }
			set { _jobTemplate = value; }
		}
		
		//
		//////////////////////////////////////////
		//
		// Instance Methods
		//
		//////////////////////////////////////////
		//

		/// <summary>
		/// Returns whether this device is ready for further action. A device could be disconnected or managed
		/// during this time.
		/// </summary>
		/// <returns></returns>
		public bool IsReady()
		{
			// A device must be both managed and connected; a managed device that is disconnected
			// is not ready.
			return (Control && (State != DeviceState.Disconnected));
		}
		
		/// <summary>
		/// Gets the requested hardware address type associated with this device.
		/// </summary>
		/// <param name="type">The DeviceHWAddr type value with the enumeration values</param>
		/// <returns></returns>
		public DeviceHWAddr GetHWAddr(DeviceHWAddr.TypeValue type)
		{
			// Touching HWAddrs here loads the address collection from WMI on first use. The first
			// address of the requested type wins.
			foreach(DeviceHWAddr a in HWAddrs)
			{
				if (a.Type == type)
					return a;
			}

			return null;
		}

		/// <summary>
		/// Returns the hardware address type value as a string. This function gets the hardware address of
		/// type 'type' and then converts the value ENUM to a string. Then returns it.
		/// </summary>
		/// <param name="type">The deviceHWAddr type as an enumeration</param>
		/// <returns></returns>
		public string GetHWAddrAsString(DeviceHWAddr.TypeValue type)
		{
			DeviceHWAddr a = GetHWAddr(type);
			if (a == null)
				return null;

			return a.Value;
		}

		/// <summary>
		/// Sets the administration IP address of this device.
		/// </summary>
		/// <param name="IPAddress"></param>
		public void SetAdminIPAddr(string IPAddress)
		{
			try 
			{
				ManagementObject obj = NativeObject;
				ManagementBaseObject inParams = obj.GetMethodParameters("SetAdminIPAddr");
				inParams["IPAddr"] = IPAddress;
				obj.InvokeMethod("SetAdminIPAddr",inParams, null);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Error Setting Administration IP Address: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Sets a given hardware address for this device.
		/// </summary>
		/// <param name="type">The address type as a DeviceHWAddr.TypeValue</param>
		/// <param name="val">The string value of this hardware address</param>
		public void SetHWAddr(DeviceHWAddr.TypeValue type, string val)
		{
			DeviceHWAddr a = GetHWAddr(type);
			if (a == null)
			{
				// With no existing address, an empty value creates nothing; any other value,
				// including null, creates and caches a new record.
				if (val != "")
				{
					a = DeviceHWAddr.Create(this, type, val);
					HWAddrs.Add(a);
				}
				return;
			}

			// An existing address is updated in place and then written back, which goes through
			// the create path with the same device and type.
			a.Value = val;
			a.SetInfo();
		}

		/// <summary>
		/// This function writes the in-memory information for the device back to the native object interface. Use
		/// this function after performing an additional operation that you need saved back into the device object.
		/// </summary>
		public void SetInfo()
		{
			ManagementObject obj = NativeObject;
			obj["Description"] = _description;
			obj["JobTemplate"] = _jobTemplate;
			// Only Description and JobTemplate are written back; every other field is read-only
			// from the client side.
			obj.Put();
		}

		/// <summary>
		/// This method deletes the device from ADS. ! Danger ! This should not be used directly to delete a device.
		/// Use the ServiceCollection.RemoveDevice() method instead. 
		/// </summary>
		public void Delete()
		{
			NativeObject.Delete();
		}

		/// <summary>
		/// This function manages or unmanages the device depending on the parameter. If true, then this device
		/// will be handled by ADS (will boot it). Note that the devices must be managed by the use of a SelectList.
		/// </summary>
		/// <param name="bManage"></param>
		public void Manage(bool bManage)
		{
			try
			{
				ManagementObject obj = NativeObject;
				ManagementBaseObject inParams = obj.GetMethodParameters("Manage");
				// The provider expects an integer flag here rather than a boolean.
				inParams["ControlFlag"] = (bManage == true) ? 1 : 0;
				obj.InvokeMethod("Manage",inParams, null);
				// The object is fetched again after the call so that control and State reflect the
				// provider's result instead of the value that was requested.
				obj = NativeObject;
				_control = (obj["control"] == null) ? false : (bool)obj["control"];
				_state = (DeviceState)((UInt32)obj["State"]);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Error during Manage: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// The method applies only to devices booted into an OS Deployment environment. Instructs the device to run
		/// a remote command (i.e. xcopy z:\*.* c:\temp), as part of an outstanding job. The job is then queued and will
		/// be processed when the managed device next reboots into the Deployment Agent, or the device is instructed to
		/// reboot immediately.
		/// </summary>
		/// <param name="cmd">The command to execute (no arguments)</param>
		/// <param name="args">Command line arguments</param>
		/// <param name="bSendToDevice">When next the device is connected, this represents the order of the job. If true, this job will be added to this device's queue, and thereby executed before other outstanding jobs. If false, this job will be added to the end.</param>
		/// <param name="bWillReboot">Whether the job will reboot the PC</param>
		/// <returns></returns>
		public Int64 Execute(string description, string cmd, string args, bool bSendToDevice, bool bWillReboot)
		{
			try
			{
				ManagementObject obj = NativeObject;
				ManagementBaseObject inParams = obj.GetMethodParameters("Execute");
				inParams["Command"] = cmd;
				inParams["Parameters"] = args;
				// Delivery is sent as 1 or 0, while JobWillReboot is sent as a boolean.
				inParams["Delivery"] = (bSendToDevice == true) ? 1 : 0;
				inParams["JobWillReboot"] = bWillReboot;
				inParams["Description"] = description;

				// Invoke the call and return the Job ID
				ManagementBaseObject err = obj.InvokeMethod("Execute",inParams, null);
				// The method's ReturnValue carries the new job ID and is returned to the caller.
				return (Convert.ToInt64(err["ReturnValue"]));
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Error during Execute: " + ex.Message, ex);
			}
		}

		//
		///////////////////////////////////////////////
		//
		// Static Methods
		//
		///////////////////////////////////////////////
		//

		/// <summary>
		/// Creates a new Device in ADS. The device isn't managed, and it's Jobtemplate (OSD Job Assignment) is
		/// an empty string...
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <returns></returns>
		public static Device Create(string name, string description)
		{
			ManagementClass imageObject 
				= new ManagementClass(AdsSystem.AdsScope,new ManagementPath("Devices"), null);

			ManagementObject obj = imageObject.CreateInstance();
			obj["Name"] = name;
			obj["Description"] = description;
			obj.Put();

			// The device is read back by name after Put so the returned object has provider-filled
			// fields such as State and CurrentJobID.
			return (Device.GetDevice(name));
		}

		/// <summary>
		/// Returns the managed object for this device.
		/// </summary>
		public ManagementObject NativeObject
		{
			get
			{
				// A new WMI object is built on every access, so each use reflects the current
				// provider state. The name is escaped inside the quoted key.
				return (new ManagementObject(AdsSystem.AdsScope, new ManagementPath(string.Format("Devices.Name='{0}'", AdsSystem.EscapeWql(Name))), null));
			}
		}

		/// <summary>
		/// This saves the regular expression that this function will match. We must do it this way, as the regex
		/// can't take custom functions in the callback function
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public string MatchDeviceVariable(Match m)
		{
			
			// Convert the variable portion to lower case for comparison below...
			String strVariable = m.Value.ToLower();

			// Get the string in string format for comparison below...
			// From the variable, determine if this is part of this namespace, and the appropriate variable name
			if (strVariable == "$device.system.name$") return (_name);
			// The token is compared after lower-casing, so tokens match in any case. Unknown
			// tokens become an empty string, not null.
			if (strVariable == "$device.system.adminip$") return (_adminIPAddr);
			if (strVariable == "$device.system.adminmac$") return (GetHWAddrAsString(Microsoft.Ads.DeviceHWAddr.TypeValue.AdminMAC));
			if (strVariable.StartsWith("$device.user."))
			{
				// The name lies between the last dot and the trailing delimiter. Example:
				// $device.user.site$ gives i = 12 and Substring(13, 4), which is "site".
				int i = strVariable.LastIndexOf(".");
				string name = strVariable.Substring(i+1, strVariable.Length - i - 2);
				// The Variables lookup ignores case, so the lowered name still finds mixed-case
				// variables. Touching Variables loads them on first use.
				Variable var = Variables[name];
				if (var != null)
					return (var.Value);
				else
					return ("");
			}
				
			return ("");
		}

		/// <summary>
		/// Returns a Device object give a device name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static Device GetDevice(string name)
		{
			if (name == null)
				return null;

			Device device = new Device(name);
			
			// The path is bound but not fetched here; the first property read queries the
			// provider, and a device that does not exist fails at that point.
			device._FromManagementObject(new ManagementObject(AdsSystem.AdsScope, new ManagementPath(string.Format("Devices.Name='{0}'", AdsSystem.EscapeWql(name))), null));
			return device;
		}

		/// <summary>
		/// Initializes a device instance from a MOF
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		public static Microsoft.Ads.Device FromManagementObject(ManagementObject device)
		{
			Device d = new Device();
			d._FromManagementObject(device);
			return d;
		}
		private void _FromManagementObject(ManagementObject device)
		{
			_name = (string)device["name"];
			_description = (string)device["description"];
			// A null control value is read as unmanaged. The other value-type casts below assume
			// the provider always supplies CurrentJobID and State.
			_control = (device["control"] == null) ? false : (bool)device["control"];
			_adminIPAddr = (string)device["AdminIPAddr"];
			_currentJobID = (UInt64)device["CurrentJobID"];
			_jobTemplate = (string)device["JobTemplate"];
			_state = (DeviceState)((UInt32)device["State"]);
			// LastDiscoveryTime stays DateTime.MinValue when the provider has no discovery time.
			if (device["LastDiscoveryTime"] != null)
				_lastDiscovery = ManagementDateTimeConverter.ToDateTime((string)device["LastDiscoveryTime"]);
		}

		/// <summary>
		/// This enum defines the state of the device when communicating with ADS
		/// </summary>
		public enum DeviceState : uint
		{
			/// <summary>
			/// Device is either not communicating with ADS or is booted into DA, but not processing jobs
			/// </summary>
			Disconnected = 0,

			/// <summary>
			/// The device is available for new job processing and is booted into the DA environment
			/// </summary>
			Deployment = 1,

			/// <summary>
			/// The device is available for new job processing and is booted into Windows
			/// </summary>
			Windows = 2
		};
	}

	#endregion

	#region DeviceHWAddr Collection

	/// <summary>
	/// Represents a collection of DeviceHWAddr objects. This class creates the collection of DeviceHWAddr
	/// objects managed by the WMI Provider **** that are a child of a Device object.
	/// </summary>
	public class DeviceHWAddrCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the DeviceHWAddrCollection class with the specified parameters.
		/// </summary>
		public DeviceHWAddrCollection()
		{		
		}

		/// <summary>
		/// Adds a DeviceHWAddr object to the collection.
		/// <param name="DeviceHWAddr">The DeviceHWAddr to add to the collection specified as a DeviceHWAddr.</param>
		/// </summary>
		public void Add(DeviceHWAddr DeviceHWAddr)
		{
			this.List.Add(DeviceHWAddr); 
		}

		/// <summary>
		/// Removes the specified DeviceHWAddr from the collection.
		/// <param name="DeviceHWAddr">The DeviceHWAddr to remove from the collection as a DeviceHWAddr.</param>
		/// </summary>
		public void Remove(DeviceHWAddr DeviceHWAddr)
		{
			this.List.Remove(DeviceHWAddr); 
		}

		/// <summary>
		/// Gets the DeviceHWAddr at the specified position within the collection.
		/// <param name="index">The zero-based position of the DeviceHWAddr to retrieve from the collection.</param>
		/// </summary>
		public virtual DeviceHWAddr this[int index]
		{
			get 
			{ 
				return (DeviceHWAddr)(List[index]); 
			}
		}
		public static DeviceHWAddrCollection Load(Device d)
		{
			try
			{
				// The device name is escaped because it sits inside a quoted WQL literal.
				String strQuery = "SELECT * FROM DeviceHWAddrs where DeviceName = '" + AdsSystem.EscapeWql(d.Name) + "'";
			
				ManagementObjectSearcher MyEnum
					= new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(strQuery));

				DeviceHWAddrCollection DeviceHWAddrColl = new DeviceHWAddrCollection();
				foreach (ManagementObject DeviceHWAddr in MyEnum.Get())
					DeviceHWAddrColl.Add(Microsoft.Ads.DeviceHWAddr.FromManagementObject(DeviceHWAddr));
				
				return DeviceHWAddrColl;
			}
			catch (Exception)
			{
				// The original exception is not kept as the inner exception here.
				throw new Exception("Error loading DeviceHWAddrs.");
			}
		}
	}

	/// <summary>
	/// Represents a single DeviceHWAddr instance. This class is a wrapper around the WMI system running
	/// on Windows...
	/// </summary>
	public class DeviceHWAddr
	{
		/// <summary>
		/// Defines the type of hardware memory used to create the hw address, or the reserved string type
		/// </summary>
		public enum TypeValue : uint
		{
			/// <summary>Undefined value, should never encounter this</summary>
			Unknown = 0,

			/// <summary>Administration MAC (PXE MAC) of this device</summary>
			AdminMAC = 2,

			/// <summary>The SMBIOS GUID</summary>	
			SMBIOSGUID = 3,

			/// <summary>The SMBIOS AssetTag</summary>
			SMBIOSAssetTag = 4,

			/// <summary>The SerialNumber of the device</summary>
			SerialNumber = 5
		};

		internal Device			_device;
		internal string					_deviceName;
		internal string					_value;
		internal TypeValue				_type;

		/// <summary>
		/// Creates a new DeviceHWAddr object
		/// </summary>
		public DeviceHWAddr() { _device = null; _deviceName = null; }

		/// <summary>
		/// Creates a new DeviceHWAddr object with the specified device object
		/// </summary>
		/// <param name="dev">Device</param>
		public DeviceHWAddr(Microsoft.Ads.Device dev) 
		{ 
			// DeviceName is copied from the device at construction time and only kept in step
			// through the Device setter.
			_device = dev; 
			if (dev != null)
				_deviceName = dev.Name;
		}

		/// <summary>
		/// Gets or sets the Device object for this DeviceHWAddr
		/// </summary>
		public Microsoft.Ads.Device Device 
		{ 
			get
			{
				// Determine if a device object already exists
				if (_device != null)
					return _device;

				// Otherwise, we need to initialize the device object (assuming the DeviceName is set)
				// If it's empty, then we just return null
				if (_deviceName == null)
					return null;

				// Otherwise, we initialize that Device object and return it...
				_device = Device.GetDevice(_deviceName);
				return _device;
			}
			set 
			{ 
				// We must set both the Device Object and the Device Name (in case it's different)
				_device = value;
				if (value != null)
					_deviceName = value.Name;
				else
					_deviceName = null;
			} 
		}

		/// <summary>
		/// Gets or sets the Device Name for this DeviceHWAddr
		/// </summary>
		public string DeviceName { get { return _deviceName; } set { _deviceName = value; } }

		/// <summary>
		/// Gets the TypeValue enum. This readonly property determines the type of hardware address this is.
		/// </summary>
		public TypeValue Type{ get { return _type; } }

		/// <summary>
		/// Gets or sets the Value (string) for this DeviceHWAddr
		/// </summary>
		public string Value{ get { return _value; } set { _value = value; } }

		/// <summary>
		/// Saves the current instance memory of this object to the underlying object interface. 
		/// </summary>
		public void SetInfo()
		{
			// Saving goes through Create, which calls Put on a new instance keyed by the device
			// and type, so it relies on the provider treating that Put as an update of the
			// existing record.
			DeviceHWAddr.Create(this.Device, _type, _value);
		}

		/// <summary>
		/// Initializes a new DeviceHWAddr object by specifying the Device Name (associated parent value)
		/// </summary>
		/// <param name="device"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		public static DeviceHWAddr Create(Device device, TypeValue type, string val)
		{
			ManagementClass imageObject 
				= new ManagementClass(AdsSystem.AdsScope,new ManagementPath("DeviceHWAddrs"), null);

			ManagementObject obj = imageObject.CreateInstance();
			// Create dereferences device without a null check, so the device must not be null.
			obj["DeviceName"] = device.Name;		// Specifies the DeviceName
			obj["Type"] = (uint)type;
			obj["HWAddr"] = val;
			obj.Put();

			// Retrieves the inserted object and returns it...
			return (DeviceHWAddr.FromManagementObject(obj));
		}
		
		//
		// Helper functions
		//

		/// <summary>
		/// Returns the DeviceHWAddr as a string (just the value string itself)
		/// </summary>
		/// <returns>DeviceHWAddr.Value as a string</returns>
		public override string ToString() { return this._value; }
		
		//
		// Initialization methods from an unmanaged object
		//

		/// <summary>
		/// Creates a DeviceHWAddr instance from a NativeObject
		/// </summary>
		/// <param name="DeviceHWAddr">ImageInterface</param>
		/// <returns></returns>
		public static Microsoft.Ads.DeviceHWAddr FromManagementObject(ManagementObject DeviceHWAddr)
		{
			DeviceHWAddr i = new DeviceHWAddr();
			i._FromManagementObject(DeviceHWAddr);
			return i;
		}
		private void _FromManagementObject(ManagementObject DeviceHWAddr)
		{
			_deviceName = (string)DeviceHWAddr["DeviceName"];
			// Unboxing to TypeValue requires the provider to return the type as uint.
			_type = (TypeValue)DeviceHWAddr["type"];
			_value = (string)DeviceHWAddr["HWAddr"];
		}
	}
	#endregion
}
