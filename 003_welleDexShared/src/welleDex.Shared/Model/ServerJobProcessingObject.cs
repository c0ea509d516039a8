/*
 * Maps one record of the Parse class ServerJobsProcessing, which names a job by its id, class and
 * group together with the node running it, its start time, timeout and run status. Each property
 * reads or writes its Parse field directly through GetProperty and SetProperty, with no derived
 * values or checks.
 */
using System;
using Parse;
using welleDex.Shared.Model;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Binds this subclass to the ServerJobsProcessing class on the Parse server.
    /// </summary>
    [ParseClassName("ServerJobsProcessing")]
    public class ServerJobProcessingObject : ParseObject
    {
        /// <summary>
        /// Job id held as a plain string rather than a pointer, so Parse does not resolve it to a
        /// ServerJobObject.
        /// </summary>
        [ParseFieldName("JobIdExecuting")]
        public String JobIdExecuting {
            get {
                return GetProperty<string>("JobIdExecuting");
            }
            set {
                SetProperty<string>(value, "JobIdExecuting");
            }
        }

        [ParseFieldName("JobClass")]
        public String JobClass {
            get {
                return GetProperty<string>("JobClass");
            }
            set {
                SetProperty<string>(value, "JobClass");
            }
        }

        [ParseFieldName("JobGroup")]
        public String JobGroup {
            get {
                return GetProperty<string>("JobGroup");
            }
            set {
                SetProperty<string>(value, "JobGroup");
            }
        }

        /// <summary>
        /// Name of the node handling the job, as a free string.
        /// </summary>
        [ParseFieldName("JobNode")]
        public String JobNode {
            get {
                return GetProperty<string>("JobNode");
            }
            set {
                SetProperty<string>(value, "JobNode");
            }
        }

        /// <summary>
        /// Non-nullable DateTime returned as stored, with no local-time conversion and no
        /// formatting helper.
        /// </summary>
        [ParseFieldName("JobTimeStart")]
        public DateTime JobTimeStart {
            get {
                return GetProperty<DateTime>("JobTimeStart");
            }
            set {
                SetProperty<DateTime>(value, "JobTimeStart");
            }
        }

        [ParseFieldName("JobTimeOut")]
        public int JobTimeOut {
            get {
                return GetProperty<int>("JobTimeOut");
            }
            set {
                SetProperty<int>(value, "JobTimeOut");
            }
        }

        /// <summary>
        /// Free-text status with no fixed set of values in this class.
        /// </summary>
        [ParseFieldName("RunStatus")]
        public String RunStatus {
            get {
                return GetProperty<string>("RunStatus");
            }
            set {
                SetProperty<string>(value, "RunStatus");
            }
        }
    }
}
