using System;
using System.Collections.Generic;
using System.Management;

namespace Microsoft.Ads
{
    /// <summary>
    /// Summary description for ServiceVariableCollection.
    /// </summary>
    public class ServiceVariableCollection : Microsoft.Ads.VariableCollection
    {
        /// <summary>
        /// Create a new ServiceVariableCollection instance
        /// </summary>
        public ServiceVariableCollection(Service d)
            : base(d)
        {
        }

        //============================================================
        // Implementation methods for the List Interface
        //============================================================

        /// <summary>
        /// Add a new ServiceVariable to the Collection
        /// </summary>
        /// <param name="ServiceVariable">ServiceVariable to Add</param>
        public void Add(ServiceVariable ServiceVariable)
        {
            base.List.Add(ServiceVariable);
        }

        /// <summary>
        /// Removes a ServiceVariable from the collection
        /// </summary>
        /// <param name="ServiceVariable">ServiceVariable to Remove</param>
        public void Remove(ServiceVariable ServiceVariable)
        {
            List.Remove(ServiceVariable);
        }

        /// <summary> 
        /// Returns a collection of filled ServiceVariable objects from WMI
        /// </summary> 
        //============================================================ 
        public static ServiceVariableCollection Load(Service d, string nameSpace)
        {
            try
            {
                // Backslashes are escaped before quotes, so the backslash added in front of each
                // quote is not doubled again. Null values become empty strings.
                string queryString = string.Format("SELECT * FROM ServiceVariables where type = '{0}' and NameSpace ='{1}' and DeviceName='{2}'",(uint)d.Type,
                    (nameSpace ?? "").Replace("\\", "\\\\").Replace("'", "\\'"),
                    (d.DeviceName ?? "").Replace("\\", "\\\\").Replace("'", "\\'"));
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(queryString));
                ServiceVariableCollection devcoll = new ServiceVariableCollection(d);
                foreach (ManagementObject o in searcher.Get())
                {
                    devcoll.Add(ServiceVariable.FromManagementObject(d,o));
                }
                return devcoll;
            }
            catch (System.Exception e)
            {
                throw new System.Exception("Error loading Service Variables.", e);
            }
        }
        //============================================================
        // Implementation methods for the List Interface end
        //============================================================

        /// <summary>
        /// Create a new ServiceVariable for this Service
        /// and Add it to the Collection
        /// </summary>
        /// <param name="name">Name of the Variable</param>
        /// <param name="strValue">Value to Set</param>
        /// <param name="bEncrypted">Encrypted?</param>
        /// <returns></returns>
        public override Variable Create(string name, string strValue, bool bEncrypted)
        {
            // The variable is created in WMI first and added to this cached collection only after
            // that succeeds.
            ServiceVariable pv = ServiceVariable.Create((Service)_parent, name, strValue, bEncrypted);
            Add(pv);
            return pv;

        }
    }
}
