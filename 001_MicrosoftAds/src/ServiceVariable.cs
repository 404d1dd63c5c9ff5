/*
 * Wraps a variable stored in the ServiceVariables WMI class that belongs to a Service, which it
 * holds as Parent. Each variable keeps both a Parent service and a service type. The Service
 * property fills Parent on demand from the type, while NativeObject builds the instance path from
 * Parent's type and device name. Create writes a new instance and reads it back through
 * FromManagementObject, which copies the stored type, namespace, name, attribute and value into
 * the inherited fields.
 */
namespace Microsoft.Ads
{
    using System;
    using System.Management;

    public class ServiceVariable : Variable
    {
        /// <summary>
        /// Kept alongside Parent so the Service getter can look a service up by type when no Parent
        /// is set; it is Unknown when there is none.
        /// </summary>
        internal Service.ServiceType _serviceType;

        public ServiceVariable()
        {
            Parent = null;
            _serviceType = Service.ServiceType.Unknown;
        }

        public ServiceVariable(Service srv)
        {
            Parent = srv;
            if (srv != null)
            {
                _serviceType = srv.Type;
            }
            // The namespace is set only by this constructor; the parameterless one does not set
            // it.
            NameSpace = "user";
        }

        public Service Service
        {
            get
            {
                if (Parent != null)
                {
                    return (Service)Parent;
                }
                // With no Parent, the service is looked up by the stored type and kept in Parent,
                // so later reads return it without another lookup.
                Parent = Service.GetService(_serviceType);
                return (Service)Parent;
            }
            set
            {
                Parent = value;
                if (value != null)
                {
                    _serviceType = value.Type;
                }
                else
                {
                    _serviceType = Service.ServiceType.Unknown;
                }
            }
        }

        public Service.ServiceType ServiceType
        {
            get
            {
                return _serviceType;
            }
            set
            {
                // Changing the type alone does not replace a Parent already set; it only affects
                // the lookup in the Service getter when Parent is null.
                _serviceType = value;
            }
        }

        public override ManagementObject NativeObject
        {
            get
            {
                if (Name == null)
                {
                    return null;
                }

                // Parent is not resolved here from the stored type, so a variable whose service
                // was never read through Service yields null.
                if (Parent == null)
                {
                    return null;
                }

                // The WMI object path keys on name, device name, numeric service type and
                // namespace, so all four must match the stored instance; the strings are escaped.
                string path = string.Format("ServiceVariables.Name='{0}',DeviceName='{3}',Type={1},Namespace='{2}'", AdsSystem.EscapeWql(Name), (uint)((Service)Parent).Type, AdsSystem.EscapeWql(NameSpace), AdsSystem.EscapeWql(((Service)Parent).DeviceName));
                
                // Get the management object
                return new ManagementObject(AdsSystem.AdsScope, new ManagementPath(path), null);
            }
        }

        public static ServiceVariable Create(Service d, string name, string strValue, bool bEncrypted)
        {
            ManagementClass cls = new ManagementClass(AdsSystem.AdsScope, new ManagementPath("ServiceVariables"), null);
            ManagementObject obj = cls.CreateInstance();

            obj["Type"] = d.Type;
            obj["DeviceName"] = d.DeviceName;
            obj["NameSpace"] = "User";
            obj["Name"] = name;
            obj["Value"] = strValue;
            //
            // 3 = User
            // 7 = User + Encrypted
            //
            obj["Attribute"] = (Variable.AttributeValue)(bEncrypted ? 7u : 3u);

            // The returned variable is then built from this written object, not from a fresh
            // query.
            obj.Put();

            return ServiceVariable.FromManagementObject(d, obj);
        }

        public static ServiceVariable FromManagementObject(Service parent, ManagementObject ServiceVariable)
        {
            ServiceVariable obj = new ServiceVariable(parent);
            obj._FromManagementObject(ServiceVariable);
            return obj;
        }

        private void _FromManagementObject(ManagementObject ServiceVariable)
        {
            // WMI property names are case-insensitive, so the lower-case keys read the same
            // properties written in Create; the stored Type replaces the type taken from the
            // parent in the constructor.
            _serviceType = (Service.ServiceType)ServiceVariable["Type"];
            _namespace = (string)ServiceVariable["namespace"];
            _name = (string)ServiceVariable["name"];
            _attribute = (Variable.AttributeValue)ServiceVariable["attribute"];
            _value = (string)ServiceVariable["Value"];
        }
    }
}
