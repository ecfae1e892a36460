namespace SyncScheduling
{
    public abstract partial class TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance>
    {
        /// <summary>
        /// The job's work (PoolTask.OnWork) is left to the runner's own job class.
        /// </summary>
        internal abstract partial class ScheduleJob
        {
        }
    }
}
