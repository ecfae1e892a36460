namespace App.Models
{
    /// <summary>
    /// A service module: started when it is enabled, stopped with the service.
    /// </summary>
    public abstract class WorkerBase
    {
        protected readonly SyncLock lockObject = new SyncLock();

        public abstract bool IsEnabled();

        /// <summary>
        /// The module's id, used as the source id of its log entries.
        /// </summary>
        public abstract long ServiceId { get; }

        public abstract bool Start();

        public virtual void Stop()
        {
        }
    }
}
