using System;
using System.Management;
namespace Microsoft.Ads
{
    /// <summary>
    /// Service
    /// Define a Service running on a device
    /// </summary>
    public class Service
    {
        /// <summary>
        /// Service types available for querying or working with
        /// </summary>
        public enum ServiceType : uint
        {
            /// <summary>
            /// Unknown value
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Device controller service
            /// </summary>
            Controller = 1,
            /// <summary>
            /// Network boot server service
            /// </summary>
            NetworkBoot = 2,
            /// <summary>
            /// Image distribution server service
            /// </summary>
            ImageDistribution = 3
        }
        internal string _description;
        internal ServiceVariableCollection _userVariables;
        internal ServiceVariableCollection _systemVariables;
        internal ServiceType _type;
        internal string _deviceName;

        /// <summary>
        /// Create a new Service instance
        /// </summary>
        public Service()
        {
        }

        //============================================================ 
        // Public method and property declarations
        //============================================================

        /// <summary>
        /// Type for this Service.  This is a uint value.
        /// <list type="Table">
        /// <item><term>Unknown</term><description>Service type has not been set.</description></item>
        /// <item>Controller<term></term><description>Controller service
        /// will be manipulated</description></item>
        /// <item>Network Boot<term></term><description>Network boot service will be manipulated</description></item>
        /// <item>Image Distribution<term></term><description> Image distribution server service is
        /// manipulated.</description></item>
        /// </list>
        /// </summary>
        public ServiceType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Get or set the device name for this service.
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }
        /// <summary>
        /// Description string for this service object.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        /// <summary>
        /// Collection of VariableValues in the USER namespace
        /// for service object
        /// </summary>
        public ServiceVariableCollection UserVariables
        {
            get
            {
                if (_userVariables != null)
                {
                    return _userVariables;
                }
                else
                {
                    // Variables are loaded once per namespace and kept until RefreshVariables
                    // clears them.
                    _userVariables = ServiceVariableCollection.Load(this, "user");
                }
                return _userVariables;
            }
        }
        /// <summary>
        /// Collection of Variable Objects in the SYSTEM namespace.
        /// These variables are maintained by the OS and are read only.
        /// </summary>
        public ServiceVariableCollection SystemVariables
        {
            get
            {
                if (_systemVariables != null)
                {
                    return _systemVariables;
                }
                else
                {
                    _systemVariables = ServiceVariableCollection.Load(this, "system");
                }
                return _systemVariables;
            }
        }
        /// <summary>
        /// Force a refresh next time the variables are accessed.
        /// </summary>
        public void RefreshVariables()
        {
            // Both caches are cleared together, so user and system variables come from the same
            // later read.
            _userVariables = null;
            _systemVariables = null;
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
                // The key is the numeric type together with the device name.
                return new ManagementObject(AdsSystem.AdsScope, new ManagementPath(
                    string.Format("Services.Type='{0}',DeviceName='{1}'", (uint)Type, _deviceName)), null);
            }
        }

        //============================================================
        /// <summary> 
        /// Create a single Service object from its WMI object
        /// </summary> 
        //============================================================ 
        public static Service GetService(ServiceType type)
        {
            Service currService = new Service();
            currService._type = type;
            // Only the type is set here, so the path uses an empty DeviceName. This works only
            // when the provider accepts that key.
            currService._FromManagementObject(currService.NativeObject);
            return currService;
        }
        /// <summary>
        /// Create a service from a native WMI Object
        /// </summary>
        /// <param name="Service">Service for WMI Object</param>
        /// <returns></returns>
        public static Service FromManagementObject(ManagementObject Service)
        {
            Service u = new Service();
            u._FromManagementObject(Service);
            return u;
        }
        /// <summary>
        /// Load this object from the passed managemtn
        /// object
        /// </summary>
        /// <param name="S">ManagemntObject</param>
        private void _FromManagementObject(ManagementObject S)
        {
            // type is unboxed as uint, so a null value throws.
            _type = (ServiceType)(uint)S["type"];
            _description = (string)S["description"];
            _deviceName = (string)S["deviceName"];
        }
    }
}
