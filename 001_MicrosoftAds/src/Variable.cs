using System;
using System.Collections;
using System.Management;

namespace Microsoft.Ads
{
	#region VariableCollection block
	/// <summary>
	/// Represents the generic "Variable" collection
	/// </summary>
	public class VariableCollection : CollectionBase
	{
		/// <summary>
		/// The parent is untyped here; each derived collection casts it to its own owner type in
		/// Create.
		/// </summary>
		internal object _parent;

		public VariableCollection(object parent)
		{
			_parent = parent;
		}
	
		public object Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// Adds a Variable object to the collection.
		/// <param name="Variable">The Variable to add to the collection specified as a Variable.</param>
		/// </summary>
		public void Add(Variable Variable)
		{
			this.List.Add(Variable); 
		}

		/// <summary>
		/// Removes the specified Variable from the collection.
		/// <param name="Variable">The Variable to remove from the collection as a Variable.</param>
		/// </summary>
		public void Remove(Variable Variable)
		{
			this.List.Remove(Variable); 
		}

		/// <summary>
		/// Gets the Variable at the specified position within the collection.
		/// <param name="index">The zero-based position of the Variable to retrieve from the collection.</param>
		/// </summary>
		public virtual Variable this[int index]
		{
			get 
			{ 
				return (Variable)(List[index]); 
			}
		}

		/// <summary>
		/// Returns the variable object specified by the name.
		/// </summary>
		public virtual Variable this[string name]
		{
			get 
			{
				// The match ignores case and returns the first variable found, or null if there is
				// none.
				foreach(Variable v in List)
					if (String.Compare(v.Name, name, true) == 0)
						return v;
				return null;
			}
		}
		/// <summary>
		/// Base function to create a new variable
		/// </summary>
		/// <param name="name"></param>
		/// <param name="strValue"></param>
		/// <param name="bEncrypted"></param>
		/// <returns></returns>
		public virtual Variable Create(string name, string strValue, bool bEncrypted) { return null; }

	}
	#endregion

	#region DeviceVariableCollection block
	/// <summary>
	/// Represents a collection of DeviceVariable objects. This class creates the collection of DeviceVariable
	/// objects managed by the WMI Provider **** that are a child of a Device object.
	/// </summary>
	public class DeviceVariableCollection : VariableCollection
	{
		/// <summary>
		/// Initializes a new instance of the DeviceVariableCollection class with the specified parameters.
		/// </summary>
		public DeviceVariableCollection(Device d) : base(d)
		{		
		}

		/// <summary>
		/// Adds a DeviceVariable object to the collection.
		/// <param name="DeviceVariable">The DeviceVariable to add to the collection specified as a DeviceVariable.</param>
		/// </summary>
		public void Add(DeviceVariable DeviceVariable)
		{
			this.List.Add(DeviceVariable); 
		}

		/// <summary>
		/// Removes the specified DeviceVariable from the collection.
		/// <param name="DeviceVariable">The DeviceVariable to remove from the collection as a DeviceVariable.</param>
		/// </summary>
		public void Remove(DeviceVariable DeviceVariable)
		{
			this.List.Remove(DeviceVariable); 
		}

		/// <summary>
		/// Loads all the Device Variables for a given device
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		public static DeviceVariableCollection Load(Device device)
		{
			try
			{
				String strQuery = "SELECT * FROM DeviceVariables where DeviceName = '" + AdsSystem.EscapeWql(device.Name) + "'";
			
				ManagementObjectSearcher MyEnum
					= new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(strQuery));

				DeviceVariableCollection DeviceVariableColl = new DeviceVariableCollection(device);
				foreach (ManagementObject DeviceVariable in MyEnum.Get())
					DeviceVariableColl.Add(Microsoft.Ads.DeviceVariable.FromManagementObject(device, DeviceVariable));
				
				return DeviceVariableColl;
			}
			catch (Exception ex)
			{
				// Only the message is kept, not the inner exception.
				throw new Exception("Error loading DeviceVariables for " + device.Name + ": " + ex.Message);
			}
		}
		public override Variable Create(string name, string strValue, bool bEncrypted)
		{
			// Creates the record in WMI first and adds it to this cached list only if that
			// succeeds.
			DeviceVariable V = DeviceVariable.Create((Device)_parent, name, strValue, bEncrypted);
			this.Add(V);
			return V;
		}
	}
	#endregion

	#region VariableStuff
	/// <summary>
	/// Represents a single Variable derived class that contained common methods and attributes
	/// </summary>
	public abstract class Variable
	{
		/// <summary>
		/// This enum defines what the variables attribute is set to
		/// </summary>
		public enum AttributeValue : uint
		{
			/// <summary>
			/// Undefined type, should never see this
			/// </summary>
			Unknown = 0,

			/// <summary>
			/// Default value of the attribute
			/// </summary>
			ReadWrite = 3,

			/// <summary>
			/// Specifies the new variable name should be encrypted on store
			/// </summary>
			ReadWriteEncrypted = 7
		};

		internal object		_parent;
		internal string		_name;
		internal string		_namespace;
		internal string		_value;
		internal AttributeValue _attribute;	

		/// <summary>
		/// New variables default to the user namespace with read-write access.
		/// </summary>
		public Variable() { _parent = null; NameSpace = "user"; _attribute = AttributeValue.ReadWrite; }

		/// <summary>
		/// Initializes a new base Variable class
		/// </summary>
		/// <param name="parent"></param>
		public Variable(object parent) { _parent = parent; NameSpace = "user"; _attribute = AttributeValue.ReadWrite; }

		/// <summary>
		/// Gets the native managed object
		/// </summary>
		public abstract ManagementObject NativeObject { get; }

		/// <summary>
		/// Gets or sets the parent object for this variable
		/// </summary>
		public object Parent
		{ 
			get
			{
				return _parent;
			}
			set 
			{  
				_parent = value;
			} 
		}


		/// <summary>
		/// Gets or sets the name of this variable
		/// </summary>
		public string Name 
		{ 
			get { return _name; } 
			set { _name = value; }
		}

		/// <summary>
		/// Gets or sets the namespace of this variable
		/// </summary>
		public string NameSpace 
		{ 
			get { return _namespace; } 
			set { _namespace = value; }
		}

		/// <summary>
		/// Gets the attributes of the variable
		/// </summary>
		public AttributeValue Attribute { get { return _attribute; } }

		/// <summary>
		/// Gets whether the variable is to be encrypted
		/// </summary>
		public bool IsEncrypted{ get { return (this.Attribute == AttributeValue.ReadWriteEncrypted); } }

		/// <summary>
		/// Gets the actual value of the variable, even if the Value attribute is encrypted and writeonly
		/// </summary>
		public string RawValue { get { return _value; } set { _value = value; } }

		/// <summary>
		/// Gets the Value (string) for this variable. This only works if the attributes don't include unreadable...
		/// </summary>
		public string Value 
		{ 
			get 
			{ 
				// Encrypted values are always hidden behind a fixed mask when read through Value.
				if (this.Attribute == AttributeValue.ReadWriteEncrypted) 
					return "********";

				return(string)_value;
			} 
			set { _value = value; }
		}

		public void Delete()
		{
			// NativeObject returns null when Name or Parent is unset, so this throws a
			// NullReferenceException in that case.
			this.NativeObject.Delete();
		}

		public void SetInfo()
		{
			ManagementObject obj = this.NativeObject;
			obj["Value"] = _value;
			obj.Put();

			// Clear out the value in the instance object if a write-only object
			if (this.Attribute == Ads.Variable.AttributeValue.ReadWriteEncrypted)
				_value = "********";
		}
	}
	#endregion

	#region DeviceVariable class
	public class DeviceVariable : Variable
	{
		internal string		_deviceName;

		/// <summary>
		/// Default constructor...
		/// </summary>
		public DeviceVariable() { this.Parent = null; _deviceName = null; }

		/// <summary>
		/// Constructor that specifies a device object
		/// </summary>
		/// <param name="dev">Device</param>
		public DeviceVariable(Device dev) 
		{ 
			this.Parent = dev; 
			if (dev != null)
				_deviceName = dev.Name;
			this.NameSpace = "user"; 
		}

		/// <summary>
		/// Gets or sets the Device object for this DeviceVariable
		/// </summary>
		public Device Device 
		{ 
			get
			{
				// Determine if a device object already exists
				if (this.Parent != null)
					return (Device)this.Parent;

				// Otherwise, we need to initialize the device object (assuming the DeviceName is set)
				// If it's empty, then we just return null
				if (_deviceName == null)
					return null;

				// Otherwise, we initialize that Device object and return it...
				this.Parent = Device.GetDevice(_deviceName);
				return (Device)this.Parent;
			}
			set 
			{ 
				// We must set both the Device Object and the Device Name (in case it's different)
				this.Parent = value;
				if (value != null)
					_deviceName = value.Name;
				else
					_deviceName = null;
			} 
		}

		/// <summary>
		/// Gets or sets the Device Name for this DeviceVariable
		/// </summary>
		public string DeviceName { get { return _deviceName; } set { _deviceName = value; } }


		//
		///////////////////////////////////////////
		//
		// Static methods
		//
		//////////////////////////////////////////
		//

		/// <summary>
		/// Initializes a new DeviceVariable object by specifying the Device Name (associated parent value)
		/// </summary>
		/// <param name="device"></param>
		/// <param name="name"></param>
		/// <param name="strValue"></param>
		/// <param name="bEncrypted"></param>
		/// <returns></returns>
		public static DeviceVariable Create(Device device, string name, string strValue, bool bEncrypted)
		{
			ManagementClass imageObject 
				= new ManagementClass(AdsSystem.AdsScope,new ManagementPath("DeviceVariables"), null);

			ManagementObject obj = imageObject.CreateInstance();
			obj["DeviceName"] = device.Name;		// Specifies the DeviceName
			// The namespace is always User, which matches the key NativeObject builds. The name
			// and value are taken as given.
			obj["NameSpace"] = "User";
			obj["Name"] = name;
			obj["Value"] = strValue;
			// The attribute is set as the enum type itself; the provider is expected to accept
			// that value.
			obj["Attribute"] = (bEncrypted == true) ? DeviceVariable.AttributeValue.ReadWriteEncrypted : DeviceVariable.AttributeValue.ReadWrite;
			obj.Put();

			// Retrieves the inserted object and returns it...
			return (DeviceVariable.FromManagementObject(device, obj));
		}
		//
		// Virtual functions
		//
		public override ManagementObject NativeObject
		{
			get
			{
				// If the object's name is null, then it isn't ready for NativeObject
				if (this.Name == null)
					return null;

				// If the parent isn't specified, can't create the native object
				if (this.Parent == null)
					return null;

				// The key is made of name, device name and namespace, each escaped inside its
				// quotes.
				return (new ManagementObject(AdsSystem.AdsScope, 
					new ManagementPath(string.Format(
										"DeviceVariables.Name='{0}',DeviceName='{1}',Namespace='{2}'", 
										AdsSystem.EscapeWql(Name),
										AdsSystem.EscapeWql(((Device)this.Parent).Name),
										AdsSystem.EscapeWql(NameSpace))), 
					null));
			}
		}

		public static DeviceVariable FromManagementObject(Device parent, ManagementObject DeviceVariable)
		{
			// The given parent is kept, but DeviceName is then overwritten with the provider's
			// value.
			DeviceVariable v = new DeviceVariable(parent);
			v._FromManagementObject(DeviceVariable);
			return v;
		}

		private void _FromManagementObject(ManagementObject DeviceVariable)
		{
			_deviceName = (string)DeviceVariable["DeviceName"];
			_namespace = (string)DeviceVariable["namespace"];
			_name = (string)DeviceVariable["name"];
			// Unboxing requires the provider to return the attribute as uint.
			_attribute = (AttributeValue)DeviceVariable["attribute"];
			_value = (string)DeviceVariable["Value"];
		}

	}
	#endregion
}
