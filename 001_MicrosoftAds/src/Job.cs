using System;
using System.Management;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

namespace Microsoft.Ads
{
    /// <summary>
    /// Represents a device Job on the Controller.
    /// </summary>
    public class Job : IComparable
    {
        /// <summary>
        /// State of the job
        /// 
        /// </summary>
        public enum JobState : uint
        {
            /// <summary>
            /// Created the job.
            /// </summary>
            Created = 1,
            /// <summary>
            /// Ready to run.
            /// </summary>
            Ready = 2,
            /// <summary>
            /// Running the job.
            /// </summary>
            Running = 3,
            /// <summary>
            /// Completed the job.
            /// </summary>
            Complete = 4,
            /// <summary>
            /// Error completing job.
            /// </summary>
            CompleteError = 5,
            /// <summary>
            /// Error running job.
            /// </summary>
            Error = 6,
            /// <summary>
            /// Job has been cancelled.
            /// </summary>
            Cancelled = 7,
            /// <summary>
            /// Job has been stopped.
            /// </summary>
            Stopped = 8,
            /// <summary>
            /// Job hasn't been started yet.
            /// </summary>
            NotStarted = 9,
            /// <summary>
            /// Job timeout.
            /// </summary>
            TimeOut = 10
        }
        /// <summary>
        /// See Job::Type for more documentation.
        /// </summary>
        public enum JobType
        {
            /// <summary>
            /// Unknown job type.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Add job.
            /// </summary>
            Add = 1,
            /// <summary>
            /// Remove job.
            /// </summary>
            Remove = 2
        }

        /// <summary>
        /// OutputType indicated the output source for the job output.
        /// </summary>
        /// <see cref="Job::GetOutput(OutputType)">Get the output for the job</see>
        public enum OutputType
        {
            /// <summary>
            /// Xml output.
            /// </summary>
            StandardOut = 1,
            /// <summary>
            /// Error output as XML.
            /// </summary>
            StandardError = 2,
            /// <summary>
            /// Both error and output xml.
            /// </summary>
            Both = 3
        }

        /// <summary>
        /// Type of target job is targeting
        /// </summary>
        public enum TargetTypeEnum : uint
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// Single device target
            /// </summary>
            Device = 1,
            /// <summary>
            /// Device Set target
            /// </summary>
            Set = 2,
            /// <summary>
            /// Device Controller target
            /// </summary>
            Controller = 3
        }


        private JobState _state = JobState.Created;
        private JobCollection _children = null;
        private DateTime _jobStart;
        private DateTime _jobEnd;
        private string _targetName;
        private TargetTypeEnum _targetType;
        private string _command;
        private string _commandParameters;
        private uint _exitCode;
        private string _owner;
        
        internal JobType _type = JobType.Unknown;
        private double[] _estimatedTaskDuration = null;
        private UInt64 _id;
        private string _description;
        private UInt64 _parentID;
        private object _tag;

        private DateTime _estimatedEndTime = new DateTime();
        /// <summary>
        /// Constructor for Job class.
        /// </summary>
        public Job()
        {
        }

        /// <summary>
        /// Gets the ID for this job.
        /// </summary>
        /// <example>Get current Jobs ID:<example>
        /// <code>
        /// Job j = Job.GetJob(45);
        /// j.JobID;
        /// </code>
        /// </example>
        public UInt64 JobID
        {
            get { return _id; }
        }

        /// <summary>
        /// Gets the ID of the parent job.
        /// If this Job has no parent, will be 0.
        /// </summary>
        /// <example>Get current Job's parent ID;</example>
        /// <code>
        /// Job j = Job.GetJob(45);
        /// j.ParentJobID;
        /// </code>
        public UInt64 ParentJobID
        {
            get { return _parentID; }
        }

        /// <summary>
        /// Gets the Job object associated with the 
        /// parent job ID.
        /// </summary>
        /// <example>Get Parent Job</example>
        /// <code>
        /// Job j = Job.GetJob(45);
        /// Job parent = j.ParentJob
        /// </code>
        public Job ParentJob
        {
            // A parent ID of 0 means top level, so no lookup is done.
            get { return _parentID == 0 ? null : GetJob(_parentID); }
        }

        /// <summary>
        /// Description for this job
        /// </summary>
        /// <example>Get current job Description;</example>
        /// <code>
        /// Job j = Job.GetJob(45);
        /// j.Description;
        /// </code>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Type defines Add or Remove Job
        /// <list type="Table">
        /// <item><term>Unknown</term><description>Type has not been defined.</description></item>
        /// <item>Add<term></term><description>A job that runs in all target environments will remain on
        /// the devices for future use.  Adds are persistent.</description></item>
        /// <item>Remove<term></term><description>A job that will only be run in the network environment 
        /// and will be removed after running.  Removes are only called once and are not persisted.</description></item>
        /// </list>
        /// </summary>
        public JobType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Name of the user that created the job.
        /// </summary>
        public string Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// For finished jobs, the exit code of the job.
        /// </summary>
        public uint ExitCode
        {
            get { return _exitCode; }
        }
        /// <summary>
        /// The target type of this job.
        /// </summary>
        public TargetTypeEnum TargetType
        {
            get { return _targetType; }
        }
        /// <summary>
        /// The target name of this job (set name or device name)
        /// </summary>
        public string TargetName
        {
            get { return _targetName; }
        }
        /// <summary>
        /// The command run in this job.
        /// </summary>
        public string Command
        {
            get { return _command; }
        }
        /// <summary>
        /// The command parameters.
        /// </summary>
        public string CommandParameters
        {
            get { return _commandParameters; }
        }

        /// <summary>
        /// State of the job.
        /// <list type="Table">
        /// <item><term>Created</term><description>Job object has been created but hasn't been cofigured.</description></item>
        /// <item>Ready<term></term><description>Job has been added.  Should show up in the active jobs list now.</description></item>
        /// <item>Running<term></term><description>Job is running and the estimated time to run can be looked up.</description></item>
        /// <item>Complete<term></term><description>Job completed successfulyl</description></item>
        /// <item>Complete Error<term></term><description>Job completed but with errors</description></item>
        /// <item>Error<term></term><description>Job errored.</description></item>
        /// <item>Cancelled<term></term><description>Job has been cancelled.</description></item>
        /// <item>NotStarted<term></term><description>Job hasn't been started.</description></item>
        /// </list>
        /// </summary>
        public JobState State
        {
            get { return _state; }
            set { _state = value; }
        }
        /// <summary>
        /// Get or Set the start time of this job.
        /// </summary>
        public DateTime StartTime
        {
            get { return _jobStart; }
            set { _jobStart = value; }
        }
        /// <summary>
        /// Get or Set the end time of this job.
        /// </summary>
        public DateTime EndTime
        {
            get { return _jobEnd; }
            set { _jobEnd = value; }
        }

        /// <summary>
        /// Developer data for this job
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        /// <summary>
        /// Test the current job to see if it's running.
        /// </summary>
        /// <returns>true if job is running, false otherwise</returns>
        public bool IsRunning()
        {
            return this.State == JobState.Running;
        }
        /// <summary>
        /// Test the current job's status to see if an error occurred.
        /// </summary>
        /// <returns>true if state is an error state, false otherwise</returns>
        public bool IsError()
        {
            // This relies on enum order: CompleteError and every later value count as errors,
            // including Cancelled, Stopped, NotStarted and TimeOut.
            return this.State >= JobState.CompleteError;
        }

        /// <summary>
        /// Deletes this job from the controller.
        /// </summary>
        public void Delete()
        {
            // NativeObject builds the path from JobID alone, so the job has to have been loaded or
            // fetched by ID.
            ManagementObject Job = this.NativeObject;
            Job.Delete();

        }

        /// <summary>
        /// get the output associated with a job.
        /// Returns all playback interations associated with a job forthe 
        /// specified type.
        /// </summary>
        /// <param name="outputType">Standard Output, Standard Error, or Both types</param>
        /// <returns>All iterations of playback XML output</returns>
        public string GetOutput(OutputType outputType)
        {
            ManagementObject Job = this.NativeObject;
            ManagementBaseObject inParams = Job.GetMethodParameters("GetOutput");
            inParams["OutputType"] = (uint)outputType;
            ManagementBaseObject outParams = Job.InvokeMethod("GetOutput", inParams, null);
            return (string)outParams["Output"];
        }

        public  void Stop()
        {
            try
            {
                NativeObject.InvokeMethod("Stop", null, null);
            }
            catch (System.Exception e)
            {
                // Only the message is kept. The inner exception and its stack trace are lost.
                throw new System.Exception("Unable to stop job: " + e.Message);
            }
        }

        /// <summary>
        /// Get the native WMI ManagementObject
        /// </summary>
        public ManagementObject NativeObject
        {
            get
            {

                return new ManagementObject(AdsSystem.AdsScope, new ManagementPath((string)"Jobs.JobId=\"" + JobID.ToString() + "\""), null);
            }
        }

        /// <summary>
        /// Get the current child job.
        /// </summary>
        public int RunningChildIndex
        {
            // Gives -1 unless this job is Running. Otherwise gives the index of the first running
            // child, or -1.
            get { return State != JobState.Running ? -1 : GetChildWithState(JobState.Running); }
        }

        /// <summary>
        /// Get the index of the child with the given state.
        /// Usefule for finding the current child
        /// </summary>
        /// <returns>Integer index for the first child to match the given state, or -1 if there are no children.</returns>
        public int GetChildWithState(JobState s)
        {
            int i = 0;
            foreach (Job j in Children)
            {
                if (j.State == s)
                    return i;
                i++;
            }
            // This also returns -1 when children exist but none has state s.
            return -1;
        }
        /// <summary>
        /// Child jobs or multiple device job children.
        /// </summary>
        /// <example>Get Children of a specific job</example>
        /// <code>
        /// JobCollection active = JobCollection.LoadRunning();
        /// Job j = (Job)active[0];
        /// JobCollection children = j.Children;
        /// </code>
        /// <seealso cref="Job::ParentJob">Getting the parent job of a child
        /// job can be accomplished using Job::ParentJob</seealso>
        public JobCollection Children
        {
            get
            {
                // Children are loaded once and cached. Later state changes on the controller are
                // not seen on this object.
                if (_children == null)
                {
                    _children = new JobCollection();
                    string queryString = string.Format("SELECT * FROM Jobs where ParentJobID = {0}",JobID);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(queryString));
                    foreach (ManagementObject o in searcher.Get())
                    {
                        _children.Add(FromManagementObject(o));
                    }
                }
                return _children;
            }
        }

        /// <summary>
        /// Get the estimated end time for this job, or the estimated end time setting.
        /// </summary>
        public DateTime EstimatedEndTime
        {
            get 
            {
                // A nonzero value is either set by hand or computed before, and is then returned
                // without recomputing.
                if (_estimatedEndTime.Ticks > 0)
                {
                    return _estimatedEndTime;
                }
                else
                {
                    // Without a cache entry the estimate defaults to 10 minutes after StartTime.
                    TimeSpan estimatedending = new TimeSpan(0, 0, 10, 0, 0);
                    double[] ets = EstimatedTaskDuration;
                    if (ets != null)
                    {
                        // Convert seconds to datetime timespans
                        double estTotal = 0;
                        foreach (double el in ets)
                        {
                            double dEl = (double)el;
                            estTotal += dEl;
                        }
                        // The per-device durations are added up, so devices are treated as running
                        // one after another. For example, 30.5 and 45.2 give 75.7, which is
                        // truncated to 75 seconds.
                        estimatedending = new TimeSpan(0,0,0,(int)estTotal,0);
                    }
                    _estimatedEndTime = StartTime + estimatedending;
                }
                return _estimatedEndTime; 
            }
            set { _estimatedEndTime = value; }
        }


        /// <summary>
        /// Get the Estimated task duration
        /// </summary>
        public double[] EstimatedTaskDuration
        {
            get
            {
                if (_estimatedTaskDuration != null)
                {
                    return _estimatedTaskDuration;
                }

                // A null document means the cache XML would not parse. With no cache entry at all
                // there is nothing to estimate.
                XmlDocument x = GetControllerAdsWebCache();
                if (null == x)
                    return null;

                // Entries are keyed by the lowercased file name without its path, to match what
                // UpdateAdsWebCache writes.
                string cmd = Command.ToLower();
                try
                {
                   // A command with characters not allowed in a path keeps its full lowercased
                   // text as the key.
                   cmd = Path.GetFileName(cmd);
                }
                catch (System.Exception)
                {
                }

                // Find the job node
                // A command holding an apostrophe is quoted with double quotes instead.
                XmlElement n = (XmlElement)x.SelectSingleNode(
                    string.Format(cmd.Contains("'") ? "adsWeb/job[@command=\"{0}\"]" : "adsWeb/job[@command='{0}']",cmd));
                // An entry without durations gives no estimate either.
                if (null == n || n.InnerText == "")
                    return null;

                // The text is a comma-separated list of seconds, one per child device, written by
                // UpdateAdsWebCache. The result is cached on first success.
                string[] strEstArray = n.InnerText.Split(',');
                _estimatedTaskDuration = new double[strEstArray.GetLength(0)];

                for (int i = 0; i < strEstArray.GetLength(0); i++)
                {
                    _estimatedTaskDuration[i] = Convert.ToDouble(strEstArray[i], CultureInfo.InvariantCulture);
                }
                return _estimatedTaskDuration;
            }
        }


        /// <summary>
        /// Update the adsweb node for this job
        /// </summary>
        public void UpdateAdsWebCache()
        {

            TimeSpan durationTime = this.EndTime.Subtract(this.StartTime);
            // A job without children (a device job) records its own duration.
            double[] durations = (this.Children.Count == 0) ? new double[] { Math.Max(0, durationTime.TotalSeconds) } : new double[this.Children.Count];

            // Add the job time occupied per device:
            for (int i = 0; i < this.Children.Count; i++)
            {
                Job j = (Job)this.Children[i];
                durationTime = j.EndTime.Subtract(j.StartTime);
                // A child with no end time yet, or one earlier than its start, records 0 instead
                // of a negative duration.
                if (durationTime.Ticks < 0)
                {
                    durations[i] = 0;
                }
                else
                {
                    durations[i] = durationTime.TotalSeconds;
                }
            }

            // Convert the doubles to a list of ,
            string rep = "";
            foreach (double d in durations)
            {
                if (rep != "")
                {
                    // d.ToString() is passed as a string, so the ##.## format has no effect and
                    // the full double text is written, in the invariant culture so that the commas
                    // only separate the durations.
                    rep += string.Format(",{0:##.##}", d.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    rep = string.Format("{0:##.##}", d.ToString(CultureInfo.InvariantCulture));
                }
            }

            // Load the XML for the controller
            XmlDocument d1 = GetControllerAdsWebCache();

            // Create the XML
            if (null == d1)
                throw new System.Exception("Unable to get Controller Variable AdsWebCache");

            string cmd = Command.ToLower();
            try
            {
               cmd = Path.GetFileName(cmd);
            }
            catch (System.Exception)
            {
            }

            XmlElement n = (XmlElement)d1.SelectSingleNode(
                string.Format(cmd.Contains("'") ? "adsWeb/job[@command=\"{0}\"]" : "adsWeb/job[@command='{0}']",cmd));
            if (null == n)
            {
                n = d1.CreateElement("job");
                n.SetAttribute("command", cmd);
                // New entries go under the document's last child, which is the adsWeb root in a
                // document made by GetControllerAdsWebCache.
                d1.LastChild.AppendChild(n);
            }
            else
            {
                string str = n.GetAttribute("lastUpdate");
                // If a cache entry is stamped at or after this run's start, this run was already
                // recorded, and the write is skipped so no duplicate update happens.
                if (str != ""  && DateTime.Parse(str) >=StartTime)
                {
                    // Already updated cache for this run
                    return;
                }
            }
            // The stamp uses local time and the current culture. It is read back with
            // DateTime.Parse under the same assumptions.
            n.SetAttribute("lastUpdate", DateTime.Now.ToString());
            n.InnerText = rep;

            SetControllerAdsWebCache(d1);
        }

        #region Static Methods

        /// <summary>
        /// Gets a Job from the native Object at path
        /// </summary>
        /// <param name="jobID">ID of the Job to Get</param>
        /// <returns>Job or Null if none found</returns>
        /// <example>Get a specific job</example>
        /// <code>
        /// Job j = Job.GetJob(45);
        /// </code>

        public static Job GetJob(UInt64 jobID)
        {

            Job j = new Job();
            j._id = jobID;
            // This requests the object by JobID, so a job that does not exist fails there instead
            // of returning null.
            GetWMIInformation(j, j.NativeObject);
            return j;
        }

        /// <summary>
        /// Create a Job from an existing management object.
        /// </summary>
        /// <param name="j">Native WMI Object</param>
        /// <returns>Job</returns>
        public static Job FromManagementObject(ManagementObject j)
        {
            Job job = new Job();
            GetWMIInformation(job, j);
            return job;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Get the XML for the AdsWeb cache from the Controller
        /// Variable
        /// After changing this, you need to call SetControllerAdsWebCache
        /// to save it.
        /// </summary>
        /// <returns>Suitable XML created from the given input</returns>
        private XmlDocument GetControllerAdsWebCache()
        {
            Service c = AdsSystem.ControllerService;
            XmlDocument x = new XmlDocument();

            // Refresh the Controller variablese
            c.RefreshVariables();

            // Get the XML:
            Variable v = c.UserVariables["AdsWebCache"];
            // With no variable yet, this returns an empty adsWeb root. SetControllerAdsWebCache
            // creates the variable on the first save.
            if (null == v)
            {
                // Create the variable to save the xml object
                x.AppendChild(x.CreateElement("adsWeb"));
                return x;
            }
            else
            {
                try
                {
                    x.LoadXml(v.Value);
                }
                catch (System.Exception e)
                {
                    System.Diagnostics.EventLog.WriteEntry("AdsWeb", "Unable to load AdsWebCache XML: " + e.Message + "\r\n\r\n" + e.ToString(), EventLogEntryType.Error);
                    // XML that will not parse is logged to the event log and reported as null. The
                    // estimate getter then gives no estimate, and the update throws.
                    return null;
                }
            }
            return x;
        }
        /// <summary>
        /// Set the XModlDocument for the AdsWeb Cache
        /// </summary>
        /// <param name="xml">XML To set as Cache</param>
        private void SetControllerAdsWebCache(XmlDocument xml)
        {
            Service c = AdsSystem.ControllerService;
            Variable v = c.UserVariables["AdsWebCache"];
            if (null == v)
            {
                // Create the variable to save the new xml
                v = ServiceVariable.Create(c, "AdsWebCache", xml.OuterXml, false);
            }
            else
            {
                v.Value = xml.OuterXml;
                v.SetInfo();
            }
        }

        /// <summary>
        /// Get all the neccessary details for a job from WMI
        /// </summary>
        /// <param name="job">Existing Job</param>
        /// <param name="j">WMI Management object</param>
        private static void GetWMIInformation(Job job, ManagementObject j)
        {
            job._id = (ulong)j["JobID"];
            job._parentID = (ulong)j["ParentJobID"];

            // State, ID, ParentJobID and exitCode are unboxed without a null check, so a missing
            // value throws. TargetType, StartTime and EndTime are optional.
            job.State = (Job.JobState)((uint)j["State"]);

            job._description = (string)j["Description"];
            job._command = (string)j["Command"];
            job._commandParameters = (string)j["Parameters"];
            job._targetName = (string)j["TargetName"];
            if (j["TargetType"] != null)
            {
                job._targetType = (TargetTypeEnum)((uint)j["TargetType"]);
            }
            job._exitCode = (uint)j["exitCode"];
            job._owner = (string)j["Owner"];

            if (j["StartTime"] != null)
            {
                job.StartTime = ManagementDateTimeConverter.ToDateTime((string)j["StartTime"]);
            }
            if (j["EndTime"] != null)
            {
                job.EndTime = ManagementDateTimeConverter.ToDateTime((string)j["EndTime"]);
            }
        }
        #endregion
        #region IComparable Members
        /// <summary>
        /// Compare this job to object by jobid
        /// </summary>
        /// <param name="obj">Job object</param>
        /// <returns>-1 0 or 1</returns>
        public int CompareTo(object obj)
        {
            // Larger JobIDs sort first, so sorting a collection lists the newest IDs first.
            return ((Job)obj).JobID == this.JobID ? 0 : ((Job)obj).JobID < this.JobID ? -1 : 1;
        }
        #endregion
    }
}
