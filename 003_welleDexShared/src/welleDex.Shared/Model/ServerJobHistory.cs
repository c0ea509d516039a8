/*
 * A Parse-backed record in the "ServerJobsHistory" class for one server job run. It holds the id
 * of the executing job, a pointer to the scheduled job, the job class, node, message, run type and
 * bot id. Every property maps one stored field directly, with no derived values.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("ServerJobsHistory")]
    public class ServerJobHistoryObject : ParseObject
    {
        /// <summary>
        /// This id text is stored separately from the JobServer pointer. Nothing here checks that
        /// they refer to the same job.
        /// </summary>
        [ParseFieldName("JobIdExecuting")]
        public string JobIdExecuting
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// The C# property JobServer maps to the stored field "JobScheduled", so queries and
        /// dashboards must use the stored name.
        /// </summary>
        [ParseFieldName("JobScheduled")]
        public ServerJobObject JobServer
        {
            get => GetProperty<ServerJobObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("JobClass")]
        public string JobClass
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("JobNode")]
        public string JobNode
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("Message")]
        public string Message
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("RunType")]
        public string RunType
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("BotId")]
        public string BotId
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }
    }
}
