using System;
using System.Management;
using Microsoft.Win32.Security;
namespace Microsoft.Ads
{
    /// <summary>
    /// Summary description for JobTemplate.
    /// </summary>
    public class JobTemplate
    {
        /// <summary>
        /// Type of job target for this template
        /// </summary>
        public enum TargetTypeValue : uint
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// Device target
            /// </summary>
            Devices = 1,
            /// <summary>
            /// Set target
            /// </summary>
            Sets = 2,
            /// <summary>
            /// Controller target
            /// </summary>
            Controller = 3,
        };

        internal string _name;
        internal string _description;
        internal string _command;
        internal string _parameters;
        private string _targetName;
        private TargetTypeValue _targetType;
        private uint _delivery;
        private bool _bWillReboot;
        internal DeviceCollection _devices = null;

        /// <summary>
        /// Create a new JobTemplate instance
        /// </summary>
        public JobTemplate()
        {
            _devices = null;
        }
        /// <summary>
        /// Create a JobTemplate with the given name
        /// </summary>
        /// <param name="name">Name of Template</param>
        public JobTemplate(string name)
        {
            _devices = null;
            _name = name;
        }


        /// <summary>
        /// The name of this JobTemplate
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        /// <summary>
        /// JobTemplate description
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        /// <summary>
        /// Command for this Template
        /// </summary>
        public string Command
        {
            get { return _command; }
            set { _command = value; }
        }
        /// <summary>
        /// Parameters for this template
        /// </summary>
        public string Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
        /// <summary>
        /// Device Set Name, or Other Target Name 
        /// </summary>
        public string TargetName
        {
            get { return _targetName; }
            set { _targetName = value; }
        }
        /// <summary>
        /// Type of target for this Job
        /// </summary>
        public TargetTypeValue TargetType
        {
            get { return _targetType; }
            set { _targetType = value; }

        }
        /// <summary>
        /// Will the rebooting device task run.
        /// </summary>
        public bool WillReboot
        {
            get { return _bWillReboot; }
            set { _bWillReboot = value; }
        }
        /// <summary>
        /// Task delivery type for this template.
        /// </summary>
        public uint Delivery
        {
            get { return _delivery; }
            set { _delivery = value; }
        }

        /// <summary>
        /// Get the Security Descriptor for this Template.
        /// </summary>
        /// <returns>SecurityDescriptor</returns>
        public SecurityDescriptor GetSecurityDescriptor()
        {
            try
            {
                ManagementObject j = this.NativeObject;
                ManagementBaseObject inParams = j.GetMethodParameters("GetSecurityDescriptor");
                ManagementBaseObject outParams = j.InvokeMethod("GetSecurityDescriptor", inParams, null);
                // The returned byte array is wrapped as a security descriptor. A null output would
                // fail in the constructor and be rethrown below.
                return new SecurityDescriptor((byte[])outParams["SecurityDescriptor"]);

            }
            catch (Exception e)
            {
                throw new ApplicationException("Error during GetSecurityDescriptor: " + e.Message, e);
            }

        }

        /// <summary>
        /// Assign a new security descriptor to this JobTemplate
        /// </summary>
        /// <param name="sec">SecurityDescriptor Object</param>
        public void SetSecurityDescriptor(SecurityDescriptor sec)
        {
            try
            {
                ManagementObject j = this.NativeObject;
                ManagementBaseObject inParams = j.GetMethodParameters("SetSecurityDescriptor");
                // The descriptor is passed in native form. Any return value from the provider is
                // not checked.
                inParams["SecurityDescriptor"] = sec.GetNativeSecurityDescriptor();
                ManagementBaseObject outParams = j.InvokeMethod("SetSecurityDescriptor", inParams, null);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error during SetSecurityDescriptor: " + e.Message, e);
            }

        }

        /// <summary>
        /// Execute a job from a template!
        /// </summary>
        /// <param name="target">Target name</param>
        /// <param name="targetType">Type of the target</param>
        /// <returns>ID of the job that was executed, or 0;</returns>
        public long Execute(string target, TargetTypeValue targetType)
        {
            try
            {
                ManagementObject j = this.NativeObject;
                ManagementBaseObject inParams = j.GetMethodParameters("Execute");
                inParams["TargetName"] = target;
                inParams["TargetType"] = (uint)targetType;

                // Xml commands are executed with delivery 0.
                if(Command != null && Command.ToLower().EndsWith(".xml"))
                {
                    inParams["Delivery"] = 0;
                }

                ManagementBaseObject outParams = j.InvokeMethod("Execute", inParams, null);
                // The provider's ReturnValue is returned as the job ID.
                return Convert.ToInt64(outParams["ReturnValue"]);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error during Execute: " + e.Message, e);
            }
        }

        /// <summary>
        /// All the devices in this Template
        /// </summary>
        public DeviceCollection Devices
        {
            get
            {
                // Devices are cached after the first read and not reloaded if template membership
                // changes. A failed read is not kept.
                if (_devices != null)
                {
                    return _devices;
                }
                _devices = new DeviceCollection();
                try
                {
                    ManagementObject j = this.NativeObject;
                    foreach (ManagementObject o in j.GetRelated("Devices"))
                    {
                        _devices.Add(Device.FromManagementObject(o));
                    }
                }
                catch (Exception e)
                {
                    _devices = null;
                    throw new ApplicationException(
                        string.Format("Error getting devices for JobTemplate {0}: {1}",_name,e.Message),e);
                }
                return _devices;
            }
        }

        //============================================================
        /// <summary> 
        /// Get the native WMI Object 
        /// </summary> 
        //============================================================ 
        public ManagementObject NativeObject
        {
            get
            {

                // A template without a name has no object path, so Delete, SetInfo and method
                // calls on it throw NullReferenceException.
                if (Name == null) return null;

                return new ManagementObject(AdsSystem.AdsScope, new ManagementPath(
                    string.Format("JobTemplates.Name='{0}'", AdsSystem.EscapeWql(Name))), null);
            }
        }

        //============================================================
        /// <summary> 
        /// Delete the Object from WMI
        /// </summary> 
        //============================================================ 
        public  void Delete()
        {
            ManagementObject j = NativeObject;
            j.Delete();
        }
        //============================================================
        /// <summary> 
        /// Update the changes to the JobTemplate objectin WMI
        /// </summary> 
        //============================================================ 
        public  void SetInfo()
        {
            // Name is not written because it is the key. Every other settable field is written, so
            // unloaded fields overwrite the stored values with defaults.
            ManagementObject j = NativeObject;
            j["Description"] = _description;
            j["Command"] = _command;
            j["Parameters"] = _parameters;
            j["JobWillReboot"] = _bWillReboot;
            j["Delivery"] = _delivery;
            j["TargetName"] = _targetName;
            j["TargetType"] = (uint)_targetType;
            j.Put();
        }
        //============================================================
        /// <summary> 
        /// Create a new WMI Class for this type of object
        /// </summary> 
        //============================================================ 
        public static JobTemplate Create(string name, string description, string command, string parameters)
        {
            ManagementClass j = new ManagementClass(AdsSystem.AdsScope, new ManagementPath("JobTemplates"), null);
            ManagementObject o = j.CreateInstance();
            o["Name"] = name;
            o["Description"] = description;
            o["Command"] = command;
            o["Parameters"] = parameters;
            o.Put();
            // The template is read back by name so that provider-filled fields such as Delivery
            // and JobWillReboot are loaded.
            return GetJobTemplate(name);
        }

        //============================================================
        /// <summary> 
        /// Create a single JobTemplate object from its WMI object
        /// </summary> 
        //============================================================ 
        public static JobTemplate GetJobTemplate(string name)
        {
            JobTemplate currJobTemplate = new JobTemplate();
            currJobTemplate._name = name;
            currJobTemplate._FromManagementObject(currJobTemplate.NativeObject);
            return currJobTemplate;
        }

        /// <summary>
        /// Create a JobTemplate from a WMI Native Object
        /// </summary>
        /// <param name="JobTemplate"></param>
        /// <returns></returns>
        public static JobTemplate FromManagementObject(ManagementObject JobTemplate)
        {
            JobTemplate u = new JobTemplate();
            u._FromManagementObject(JobTemplate);
            return u;
        }

        /// <summary>
        /// Load this object from the passed native object
        /// </summary>
        /// <param name="JobTemplate">WMI JobTemplate</param>
        private void _FromManagementObject(ManagementObject JobTemplate)
        {
            _name = (string)JobTemplate["name"];
            _description = (string)JobTemplate["description"];
            _command = (string)JobTemplate["command"];
            _parameters = (string)JobTemplate["parameters"];
            _targetName = (string)JobTemplate["TargetName"];
            if (JobTemplate["TargetType"] != null)
            {
                _targetType = (TargetTypeValue)((uint)JobTemplate["TargetType"]);
            }
            // Delivery and JobWillReboot are unboxed without a null check, so templates missing
            // either value cannot be loaded.
            _delivery = (uint)JobTemplate["Delivery"];
            _bWillReboot = (bool)JobTemplate["JobWillReboot"];
        }
    }
}
