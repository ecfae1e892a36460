using System;

namespace TorlaLia.SyncNavigator.ServerLib.DynamicService.ReadProjectFrom
{
    /// <summary>
    /// The database the projects are read from: one table accessor, pointed at a table by its TableName.
    /// </summary>
    public class ProjectContext
    {
        private ProjectTable _Table = new ProjectTable();
        public ProjectTable Prop_1
        {
            get { return this._Table; }
        }
    }
}
