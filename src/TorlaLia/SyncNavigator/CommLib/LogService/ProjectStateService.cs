using System;
using App.Models;

namespace TorlaLia.SyncNavigator.CommLib.LogService
{
    /// <summary>
    /// Told by SyncService2 once per timer tick, before the first queued SYNCPROJECT row is applied. The
    /// scheduler keeps the projects' states itself, so there is nothing further to do here.
    /// </summary>
    public class ProjectStateService : ProgressHub<ProjectStateService>
    {
        protected ProjectStateService()
        {
        }

        public void method_12()
        {
        }
    }
}
