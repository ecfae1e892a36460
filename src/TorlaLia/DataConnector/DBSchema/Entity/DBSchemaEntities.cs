/*
 * Serializable records that describe a database schema: a database, tables or views, indexes with
 * their columns, and foreign keys, where the table, index and foreign-key records derive from
 * DBBaseInfo. The collection classes are plain lists, and only the index-column list adds a lookup
 * by name.
 */
using System;
using System.Collections.Generic;

namespace TorlaLia.DataConnector.DBSchema.Entity
{
    [Serializable]
    public class DBDatabaseInfo
    {
        private string _databaseName;

        public string DatabaseName { get { return this._databaseName; } set { this._databaseName = value; } }
    }

    /// <summary>
    /// A table or a view; TableType is "TABLE" or "VIEW".
    /// </summary>
    [Serializable]
    public class DBTableInfo : DBBaseInfo
    {
        private string _tableType;

        public string TableType { get { return this._tableType; } set { this._tableType = value; } }
    }

    [Serializable()]
    public class DBColumnInfoColl : List<DBColumnInfo>
    {
    }

    [Serializable]
    public class DBIndexInfo : DBBaseInfo
    {
        private string _indexName;
        private bool _isUnique;
        private bool _isPrimaryKey;
        /// <summary>
        /// The column list starts empty, so a new index can take columns at once, but the setter
        /// still accepts null.
        /// </summary>
        private DBIndexColumnInfoColl _columnsColl = new DBIndexColumnInfoColl();

        public string IndexName { get { return this._indexName; } set { this._indexName = value; } }
        /// <summary>
        /// IsUnique and IsPrimaryKey are separate flags; neither is derived from the other.
        /// </summary>
        public bool IsUnique { get { return this._isUnique; } set { this._isUnique = value; } }
        public bool IsPrimaryKey { get { return this._isPrimaryKey; } set { this._isPrimaryKey = value; } }
        public DBIndexColumnInfoColl ColumnsColl { get { return this._columnsColl; } set { this._columnsColl = value; } }
    }

    [Serializable]
    public class DBIndexColumnInfo
    {
        private string _columnName;
        private int _ordinal;
        private bool _isDescending;

        public string ColumnName { get { return this._columnName; } set { this._columnName = value; } }
        public int Ordinal { get { return this._ordinal; } set { this._ordinal = value; } }
        public bool IsDescending { get { return this._isDescending; } set { this._isDescending = value; } }
    }

    [Serializable()]
    public class DBIndexColumnInfoColl : List<DBIndexColumnInfo>
    {
        public DBIndexColumnInfo FindColumn(string columnName, bool ignoreCase)
        {
            // Returns the first column whose name compares equal, or null when none does.
            // string.Compare is culture-aware, and two null names count as equal, so a null
            // argument matches a column that has no name.
            return this.Find(column => string.Compare(column.ColumnName, columnName, ignoreCase) == 0);
        }
    }

    [Serializable]
    public class DBForeignKeyInfo : DBBaseInfo
    {
        private string _constraintName;
        /// <summary>
        /// Each record holds one referencing column and the one column it points to in RefCatalog,
        /// RefSchema and RefTable.
        /// </summary>
        private string _columnName;
        private string _refCatalog;
        private string _refSchema;
        private string _refTable;
        private string _refColumn;

        public string ConstraintName { get { return this._constraintName; } set { this._constraintName = value; } }
        public string ColumnName { get { return this._columnName; } set { this._columnName = value; } }
        public string RefCatalog { get { return this._refCatalog; } set { this._refCatalog = value; } }
        public string RefSchema { get { return this._refSchema; } set { this._refSchema = value; } }
        public string RefTable { get { return this._refTable; } set { this._refTable = value; } }
        public string RefColumn { get { return this._refColumn; } set { this._refColumn = value; } }
    }

    [Serializable()]
    public class DBForeignKeyInfoColl : List<DBForeignKeyInfo>
    {
    }
}
