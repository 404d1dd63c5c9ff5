using System;
using System.Collections.Generic;
using System.Management;

namespace Microsoft.Ads
{
    /// <summary>
    /// Summary description for ServiceCollection.
    /// </summary>
    public class ServiceCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Create a new ServiceCollection instance
        /// </summary>
        public ServiceCollection()
        {
        }

        /// <summary>
        /// Add a Service to the collection
        /// </summary>
        /// <param name="Service">Service to add</param>
        public void Add(Service Service)
        {
            base.List.Add(Service);
        }
        /// <summary>
        /// Remove a Service from the collection
        /// </summary>
        /// <param name="Service">Service to Remove</param>
        public void Remove(Service Service)
        {
            List.Remove(Service);
        }

        /// <summary>
        /// Returns an service for a specific index
        /// </summary>
        public virtual Service this[int index]
        {
            get { return (Service)base.List[index]; }
        }
        
        /// <summary>
        /// Get a service from this collection with a given type
        /// </summary>
        public virtual Service this[Service.ServiceType type]
        {
            get
            {
                foreach (Service s in List)
                {
                    // Returns the first service of the given type, ignoring DeviceName, or null if
                    // there is none.
                    if (s.Type == type)
                        return s;
                }
                return null;
            }
        }

        //============================================================ 
        /// <summary> 
        /// Loads a service object collection
        /// </summary> 
        //============================================================ 
        public static ServiceCollection Load()
        {
            try
            {
                string queryString = "SELECT * FROM Services";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(queryString));
                ServiceCollection devcoll = new ServiceCollection();
                foreach (ManagementObject o in searcher.Get())
                {
                    devcoll.Add(Service.FromManagementObject(o));
                }
                return devcoll;
            }
            catch (System.Exception)
            {
                // The cause of the failure is dropped, and only this message reaches callers.
                throw new System.Exception("Error loading Services.");
            }
        }
    }
}
