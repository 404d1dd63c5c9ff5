namespace Microsoft.Ads
{
    using System.Management;

    /// <summary>
    /// Represents the set object.
    /// A set is a collection of devices.
    /// </summary>
    public class Set
    {
        /// <summary>
        /// _originalName keeps the name the stored instance is known by; NativeObject builds its
        /// path from it, so a pending rename still finds the old instance until SetInfo runs.
        /// </summary>
        internal string _originalName;
        internal string _name;
        internal string _description;

        internal DeviceCollection _devices;

        public Set()
        {
            _devices = null;
        }

        /// <summary>Name of the set.</summary>
        public string Name
        {
            get
            {
                return (_name);
            }

            set
            {
                // A set made with the parameterless constructor is known by the first name given.
                if (_originalName == null)
                {
                    _originalName = value;
                }
                _name = value;
            }
        }

        /// <summary>Description of the set.</summary>
        public string Description
        {
            get
            {
                return (_description);
            }

            set
            {
                _description = value;
            }
        }

        public void AddDevice(Device d)
        {
            AddDevice(d.Name);
        }

        public void AddDevice(string deviceName)
        {
            try
            {
                ManagementObject obj = NativeObject;

                ManagementBaseObject methodParams = obj.GetMethodParameters("AddDevice");
                // The device is passed as a WMI object path string, with the name escaped.
                methodParams["Device"] = string.Format("Devices.Name='{0}'", AdsSystem.EscapeWql(deviceName));

                ManagementBaseObject outParams = obj.InvokeMethod("AddDevice", methodParams, null);
            }
            catch (System.Exception e)
            {
                throw new System.ApplicationException(string.Format("Error adding device {0} to set {1}: {2}", deviceName, _name, e.Message), e);
            }
        }

        public void RemoveDevice(Device d)
        {
            RemoveDevice(d.Name);
        }

        public void RemoveDevice(string deviceName)
        {
            try
            {
                ManagementObject obj = NativeObject;

                ManagementBaseObject methodParams = obj.GetMethodParameters("RemoveDevice");
                methodParams["Device"] = string.Format("Devices.Name='{0}'", AdsSystem.EscapeWql(deviceName));

                ManagementBaseObject outParams = obj.InvokeMethod("RemoveDevice", methodParams, null);
            }
            catch (System.Exception e)
            {
                throw new System.ApplicationException(string.Format("Error removing device {0} from set {1}: {2}", deviceName, _name, e.Message), e);
            }
        }

        public long Execute(string description, string cmd, string args, bool bSendToDevice, bool bWillReboot)
        {
            try
            {
                ManagementObject obj = NativeObject;

                ManagementBaseObject methodParams = obj.GetMethodParameters("Execute");
                methodParams["Command"] = cmd;
                methodParams["Parameters"] = args;
                // Delivery is 1 when the command should be sent to the device, otherwise 0.
                methodParams["Delivery"] = bSendToDevice ? 1 : 0;
                methodParams["JobWillReboot"] = bWillReboot;
                methodParams["Description"] = description;

                ManagementBaseObject outParams = obj.InvokeMethod("Execute", methodParams, null);

                // The method's ReturnValue is returned as a long.
                return System.Convert.ToInt64(outParams["ReturnValue"]);
            }
            catch (System.Exception e)
            {
                throw new System.ApplicationException("Error during Execute: " + e.Message, e);
            }
        }

        public DeviceCollection Devices
        {
            get
            {
                // The device list is loaded once and cached; later membership changes through
                // AddDevice or RemoveDevice do not refresh it. A failed load is not kept.
                if (_devices != null)
                {
                    return _devices;
                }

                _devices = new DeviceCollection();

                try
                {
                    ManagementObject obj = NativeObject;

                    foreach (ManagementObject o in obj.GetRelated("Devices"))
                    {
                        _devices.Add(Device.FromManagementObject(o));
                    }
                }
                catch (System.Exception e)
                {
                    _devices = null;
                    throw new System.ApplicationException(string.Format("Error getting devices for set {0}: {1}", _name, e.Message), e);
                }

                return _devices;
            }
        }

        public void Delete()
        {
            // NativeObject is null when Name is null, so deleting an unnamed set throws.
            NativeObject.Delete();
        }

        public void SetInfo()
        {
            ManagementObject obj = NativeObject;
            // Description is stored under the old name first, because the path still uses
            // _originalName until the rename succeeds.
            obj["Description"] = _description;
            obj.Put();

            if (_originalName != _name)
            {
                try
                {
                    ManagementBaseObject methodParams = obj.GetMethodParameters("Rename");
                    methodParams["SetName"] = _name;

                    obj.InvokeMethod("Rename", methodParams, null);
                }
                catch (System.Exception e)
                {
                    throw new System.ApplicationException("Error during Rename of set: " + e.Message, e);
                }
                // _originalName moves only after a successful rename, so a failed rename keeps the
                // object pointing at the stored name.
                _originalName = _name;
            }
        }

        public ManagementObject NativeObject
        {
            get
            {
                // The check is on Name; the path uses _originalName, which the Name setter fills on
                // a set built by the parameterless constructor.
                if (Name == null)
                {
                    return null;
                }
                // The name is escaped so a name such as O'Brien stays inside the quoted key.
                return new ManagementObject(AdsSystem.AdsScope, new ManagementPath(string.Format("Sets.Name='{0}'", AdsSystem.EscapeWql(_originalName))), null);
            }
        }


        public static Set Create(string name, string description)
        {
            ManagementClass cls = new ManagementClass(AdsSystem.AdsScope, new ManagementPath("Sets"), null);
            ManagementObject obj = cls.CreateInstance();

            obj["Name"] = name;
            obj["Description"] = description;

            obj.Put();

            // The set is read back by name so the result holds the stored values.
            return Set.GetSet(name);
        }

        public static Set GetSet(string name)
        {
            Set ret = new Set();

            ret._name = name;
            ret._originalName = name;

            // The path is built from the given name; a set that does not exist fails when its
            // properties are read.
            ret._FromManagementObject(ret.NativeObject);

            return ret;
        }

        public static Set FromManagementObject(ManagementObject Set)
        {
            Set obj = new Set();
            obj._FromManagementObject(Set);
            return obj;
        }

        private void _FromManagementObject(ManagementObject Set)
        {
            _name = (string)Set["name"];
            // Loaded values count as the stored state, so a rename is only detected against them.
            _originalName = _name;
            _description = (string)Set["description"];
        }
    }

    /// <summary>Bitmask values for access rights.</summary>
    [System.FlagsAttribute]
    public enum AdsAccessType : uint
    {
        /// <summary>Read access.</summary>
        ADS_READ = 0x00000001,
        /// <summary>Write access.</summary>
        ADS_WRITE = 0x00000002,
        /// <summary>Execute access.</summary>
        ADS_EXECUTE = 0x00000004,
        /// <summary>Combination of all the other access rights plus the STANDARD_RIGHTS_REQUIRED value.</summary>
        ADS_ALL_ACCESS = 0x000F0007,
        /// <summary>Corresponds to the GENERIC_READ access right.</summary>
        ADS_GENERIC_READ = 0x00020001,
        /// <summary>Corresponds to the GENERIC_WRITE access right.</summary>
        ADS_GENERIC_WRITE = 0x00020002,
        /// <summary>Corresponds to the GENERIC_EXECUTE access right.</summary>
        ADS_GENERIC_EXECUTE = 0x00020004,
        /// <summary>Corresponds to the combination ADS_READ and ADS_EXECUTE access.</summary>
        ADS_READEXECUTE = 0x00020005,
    }
}
