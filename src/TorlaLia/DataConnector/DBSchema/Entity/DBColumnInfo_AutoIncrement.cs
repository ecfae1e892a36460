/*
 * Holds a column's auto-increment settings: the column name, the seed value it starts from and the
 * increment step.
 */
using System;

namespace TorlaLia.DataConnector.DBSchema.Entity
{
    [Serializable]
    public class DBColumnInfo_AutoIncrement
    {
        private string _columnName;
        public string ColumnName
        {
            get { return this._columnName; }
            set { this._columnName = value; }
        }

        /// <summary>
        /// Both numbers start at 0 until they are set.
        /// </summary>
        private long _incrValue;
        public long IncrValue
        {
            get { return this._incrValue; }
            set { this._incrValue = value; }
        }

        private long _seedValue;
        public long SeedValue
        {
            get { return this._seedValue; }
            set { this._seedValue = value; }
        }

    }
}
