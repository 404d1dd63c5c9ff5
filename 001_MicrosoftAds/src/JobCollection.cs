/*
 * Holds Job objects in an ArrayList and fills it through static loaders that run a WQL query on
 * the Jobs class in AdsSystem.AdsScope and turn each result into a Job with
 * Job.FromManagementObject. LoadRunning and LoadHistory return only top-level jobs (ParentJobID =
 * 0), while Load takes a caller's where clause. In each loader, any failure while querying or
 * converting is replaced by a new exception carrying a fixed message.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Microsoft.Ads
{
    /// <summary>
    /// Summary description for JobCollection.
    /// </summary>
    public class JobCollection : System.Collections.ArrayList
    {
        /// <summary>
        /// Create a new JobCollection instance
        /// </summary>
        public JobCollection()
        {
        }

        /// <summary>
        /// Add a new Job to the Collection
        /// </summary>
        /// <param name="Job">Job to Add</param>
        public void Add(Job Job)
        {
            base.Add(Job);
        }
        /// <summary>
        /// Removes a job from the collection
        /// </summary>
        /// <param name="Job">Job to Remove</param>
        public void Remove(Job Job)
        {
            // ArrayList.Remove matches with Equals, which Job does not override, so only this same
            // instance is removed; a separately loaded Job with the same ID stays unless it is
            // first looked up with Find.
            base.Remove(Job);
        }

        public static JobCollection LoadRunning()
        {
            try
            {
                // State 3 is JobState.Running; child jobs are left out here and are loaded on
                // demand through Job.Children.
                string queryString = "SELECT * FROM Jobs where ParentJobID = 0 and State = 3";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(queryString));
                JobCollection devcoll = new JobCollection();
                foreach (ManagementObject o in searcher.Get())
                {
                    devcoll.Add(Job.FromManagementObject(o));
                }
                return devcoll;
            }
            catch (System.Exception)
            {
                // The caught exception is not passed on, so its message and stack trace do not
                // reach the caller.
                throw new System.Exception("Error loading running jobs.");
            }
        }

        public static JobCollection LoadHistory(DateTime fromTime)
        {
            try
            {
                // fromTime is converted to a DMTF string so the query can compare it with
                // StartTime; jobs starting at or after it are returned.
                string queryString = "SELECT * FROM Jobs where ParentJobID = 0 and StartTime>='" + ManagementDateTimeConverter.ToDmtfDateTime(fromTime) + "'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(queryString));
                JobCollection devcoll = new JobCollection();
                foreach (ManagementObject o in searcher.Get())
                {
                    devcoll.Add(Job.FromManagementObject(o));
                }
                return devcoll;
            }
            catch (System.Exception)
            {
                throw new System.Exception("Error loading running jobs.");
            }
        }

        public static JobCollection Load(string query)
        {
            try
            {
                string queryString = "SELECT * FROM Jobs";
                // A null or empty query returns every job; any other text is appended unchanged
                // after "where", so it must already be valid WQL.
                if (query != "" && query != null)
                {
                    queryString += " where " + query;
                }
                
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(queryString));
                JobCollection devcoll = new JobCollection();
                foreach (ManagementObject o in searcher.Get())
                {
                    devcoll.Add(Job.FromManagementObject(o));
                }
                return devcoll;
            }
            catch (System.Exception)
            {
                throw new System.Exception("Error loading jobs from query.");
            }
        }

        /// <summary>
        /// Find an existing job in the collection matching passed job
        /// </summary>
        /// <param name="job">Job to match in collection</param>
        /// <returns>Job that matched</returns>
        public Job Find(Job job)
        {
            // Matches on JobID only and returns the first such element, or null if none; each
            // element is cast to Job, so a non-Job added through the inherited ArrayList members
            // throws here.
            foreach (Job d in this)
            {
                if (d.JobID == job.JobID)
                {
                    return d;
                }
            }
            return null;
        }


    }
}
