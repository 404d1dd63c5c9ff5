using System;
using System.Collections.Generic;
using System.Management;

namespace Microsoft.Ads
{
    /// <summary>
    /// Summary description for JobTemplateCollection.
    /// </summary>
    public class JobTemplateCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Create a new JobTemplateCollection instance
        /// </summary>
        public JobTemplateCollection()
        {
        }

        //============================================================
        // Implementation methods for the List Interface
        //============================================================
        /// <summary>
        /// Insert a JobTemplate at a specific point in the Collection
        /// </summary>
        /// <param name="index">Index at which to insert JobTemplate</param>
        /// <param name="JobTemplate">JobTemplate to Insert</param>
        public void Insert(int index, JobTemplate JobTemplate)
        {
            List.Insert(index, JobTemplate);
        }

        /// <summary>
        /// Add a new JobTemplate to the Collection
        /// </summary>
        /// <param name="JobTemplate">JobTemplate to Add</param>
        public void Add(JobTemplate JobTemplate)
        {
            base.List.Add(JobTemplate);
        }

        /// <summary>
        /// Removes a JobTemplate from the collection
        /// </summary>
        /// <param name="JobTemplate">JobTemplate to Remove</param>
        public void Remove(JobTemplate JobTemplate)
        {
            List.Remove(JobTemplate);
        }

        /// <summary>
        /// Get a JobTemplate at an index
        /// </summary>
        public virtual JobTemplate this[int index]
        {
            get { return (JobTemplate)List[index]; }
        }
        public virtual JobTemplate this[string name]
        {
            get
            {
                foreach (JobTemplate j in List)
                {
                    // Template names are matched case-sensitively. The first match wins, and no
                    // match gives null.
                    if (String.Compare(j.Name, name, false) == 0)
                    {
                        return j;
                    }
                }
                return null;
            }
        }

        //============================================================ 
        /// <summary> 
        /// Returns a collection of filled JobTemplate objects from WMI
        /// </summary> 
        //============================================================ 
        public static JobTemplateCollection Load()
        {
            try
            {
                string queryString = "SELECT * FROM JobTemplates";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(queryString));
                JobTemplateCollection devcoll = new JobTemplateCollection();
                foreach (ManagementObject o in searcher.Get())
                {
                    devcoll.Add(JobTemplate.FromManagementObject(o));
                }
                return devcoll;
            }
            catch (System.Exception)
            {
                // Any WMI failure is replaced by this message. The inner exception is not kept.
                throw new System.Exception("Error loading JobTemplates.");
            }
        }



    }
}
