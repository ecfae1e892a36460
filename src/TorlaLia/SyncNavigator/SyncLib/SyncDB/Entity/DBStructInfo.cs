/*
 * Holds the structure read from a database: the table and view lists, and a wrapper for one column
 * with a list type for it. All of them are marked Serializable.
 */
using System;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity
{
    /// <summary>
    /// 数据库结构: tables and views, each null when not requested.
    /// </summary>
    [Serializable]
    public class DBStructInfo
    {
        private DBTableInfoColl _tableInfo;
        private DBTableInfoColl _viewInfo;

        public DBTableInfoColl TableInfo { get { return _tableInfo; } set { _tableInfo = value; } }
        public DBTableInfoColl ViewInfo { get { return _viewInfo; } set { _viewInfo = value; } }
    }

    [Serializable]
    public class DBColumnStructInfo
    {
        /// <summary>
        /// Null until a column is assigned.
        /// </summary>
        private DBColumnInfo _columnInfo;

        public DBColumnInfo ColumnInfo { get { return _columnInfo; } set { _columnInfo = value; } }
    }

    [Serializable]
    public class DBColumnStructInfoColl : BaseColl<DBColumnStructInfo>
    {
    }
}
