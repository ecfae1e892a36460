using System;
using System.Collections.Generic;
using App.DataAccess;

namespace App.SyncOptions
{
    /// <summary>
    /// Session settings switched on for the target during one transfer (identity insert). Each
    /// table registers the statement that switches its setting off again; Dispose runs them.
    /// </summary>
    internal class RowCursor : IDisposable
    {
        private readonly IDatabaseConnector connector;
        private readonly List<KeyValuePair<string, string>> undo = new List<KeyValuePair<string, string>>();

        public RowCursor(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>True when the table's setting is already switched on in this session.</summary>
        public bool IsActive(string table)
        {
            return this.undo.Exists(delegate(KeyValuePair<string, string> item) { return item.Key == table; });
        }

        public void Register(string table, string offSql)
        {
            this.undo.Add(new KeyValuePair<string, string>(table, offSql));
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, string> item in this.undo)
            {
                try
                {
                    this.connector.ExecuteNonQuery(item.Value);
                }
                catch
                {
                }
            }
            this.undo.Clear();
        }
    }
}
