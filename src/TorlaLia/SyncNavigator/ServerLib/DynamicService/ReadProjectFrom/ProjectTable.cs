/*
 * Builds SQL for the one table named by TableName and runs it through DataProvider, turning rows
 * into BaseItems and BaseItems back into rows. DataProvider must be set before any call. While the
 * text is built, each statement collects its values in a list: Marker appends a value and returns
 * @pN, with N its index. CreateCommand then binds @p0, @p1 and so on from that same list. Markers
 * and parameters therefore line up only while every value goes through Marker. Table and column
 * names pass through DataProvider.EscapeName, but the orderBy text of method_65 does not.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using App.DataAccess;
using TorlaLia.DataConnector;

namespace TorlaLia.SyncNavigator.ServerLib.DynamicService.ReadProjectFrom
{
    /// <summary>
    /// Reads and writes the rows of one table (UID, OwnerID, UpdateTime, UserContent and any further columns)
    /// as BaseItems. Every value goes to the database as a parameter.
    /// </summary>
    public class ProjectTable
    {
        /// <summary>
        /// These are the columns method_45 reads when given null. They are also the only names that
        /// method_45 and GetValue map onto BaseItem, matched without regard to case.
        /// </summary>
        private static readonly string[] ItemColumns = new string[] { "UID", "OwnerID", "UpdateTime", "UserContent" };

        private string _TableName;
        public string TableName
        {
            get { return this._TableName; }
            set { this._TableName = value; }
        }

        private IDatabaseConnector _DataProvider;
        public IDatabaseConnector DataProvider
        {
            get { return this._DataProvider; }
            set { this._DataProvider = value; }
        }

        /// <summary>
        /// The filter "column = value".
        /// </summary>
        public ColumnFilter imethod_30(string columnName, object value)
        {
            return new ColumnFilter(columnName, value);
        }

        /// <summary>
        /// Selects the rows matching the filter (all rows without one); null columns means all columns, a null
        /// top no limit. The parameters are added to the command as they are.
        /// </summary>
        public DataTable method_65(int? top, string[] columns, string orderBy, ColumnFilter where, DbParameter[] parameters, DbTransaction transaction)
        {
            bool mySql = this.DataProvider.Version == DBVersion.MySql;
            List<object> values = new List<object>();
            StringBuilder sql = new StringBuilder("SELECT ");
            // The row limit goes in one of two places. Every provider other than MySQL gets TOP
            // right after SELECT, while MySQL gets LIMIT at the end. For example, top 5 on MySQL
            // gives SELECT * FROM t LIMIT 5.
            if (top.HasValue && !mySql)
            {
                sql.Append("TOP " + top.Value + " ");
            }
            sql.Append(columns == null ? "*" : this.JoinNames(columns));
            sql.Append(" FROM " + this.DataProvider.EscapeName(this.TableName));
            if (where != null)
            {
                // The filter value becomes @p0, the only marker this query makes, so any extra
                // parameters must use other names.
                sql.Append(" WHERE " + this.Assign(where.ColumnName, where.Value, values));
            }
            if (!string.IsNullOrEmpty(orderBy))
            {
                // orderBy is inserted as given, not escaped, so it must already be written in the
                // provider's syntax.
                sql.Append(" ORDER BY " + orderBy);
            }
            if (top.HasValue && mySql)
            {
                sql.Append(" LIMIT " + top.Value);
            }
            QueryCommand command = this.CreateCommand(sql.ToString(), values, transaction);
            if (parameters != null)
            {
                // Added after the @p parameters that CreateCommand has already bound.
                command.DbCommand_0.Parameters.AddRange(parameters);
            }
            return this.DataProvider.QueryCommandTable(command);
        }

        /// <summary>
        /// The BaseItem of a row, from the given columns (null means all of UID, OwnerID, UpdateTime, UserContent).
        /// </summary>
        public BaseItem method_45(DataRow dataRow, string[] columns)
        {
            BaseItem item = new BaseItem();
            // Each listed column must exist in the row, or the DataRow indexer throws. Names other
            // than the four are read but ignored.
            foreach (string column in columns ?? ItemColumns)
            {
                object value = dataRow[column];
                if (value == DBNull.Value)
                {
                    // A database null keeps the default: 0 for UID and OwnerID, the moment the
                    // BaseItem was made for UpdateTime, and null for UserContent.
                    continue;
                }
                switch (column.ToUpperInvariant())
                {
                    case "UID": item.UID = Convert.ToInt64(value); break;
                    case "OWNERID": item.OwnerID = Convert.ToInt64(value); break;
                    case "UPDATETIME": item.UpdateTime = Convert.ToDateTime(value); break;
                    case "USERCONTENT": item.UserContent = Convert.ToString(value); break;
                }
            }
            return item;
        }

        /// <summary>
        /// Writes the given columns of the item to its row (by UID).
        /// </summary>
        public bool method_40(BaseItem item, string[] columns, DbTransaction transaction)
        {
            Dictionary<string, object> set = new Dictionary<string, object>();
            // Every column must be one of the four, or GetValue throws ArgumentException before
            // any SQL is sent. Listing UID only writes back the UID the WHERE clause already uses.
            foreach (string column in columns)
            {
                set[column] = GetValue(item, column);
            }
            return this.UpdateRow(item.UID, set, transaction);
        }

        /// <summary>
        /// Inserts the item with the further column values given.
        /// </summary>
        public bool method_33(BaseItem item, Dictionary<string, object> extendedValues)
        {
            Dictionary<string, object> set = this.ItemValues(item, extendedValues);
            // UID is set after the extended values, so an extended "UID" entry never replaces
            // item.UID. Extended keys spelled exactly OwnerID, UpdateTime or UserContent do
            // replace the item's values, because the keys are compared case-sensitively.
            set["UID"] = item.UID;
            List<object> values = new List<object>();
            List<string> markers = new List<string>();
            // A Dictionary enumerates Keys and Values in the same order, so the column list and
            // the markers line up.
            foreach (object value in set.Values)
            {
                markers.Add(this.Marker(value, values));
            }
            string sql = "INSERT INTO " + this.DataProvider.EscapeName(this.TableName) + " (" + this.JoinNames(set.Keys) + ") VALUES (" + string.Join(",", markers.ToArray()) + ")";
            // True when the statement reports at least one row inserted.
            return this.DataProvider.ExecuteCommandNonQuery(this.CreateCommand(sql, values, null)) > 0;
        }

        /// <summary>
        /// Updates the item's row (by UID) with the further column values given.
        /// </summary>
        public bool method_36(BaseItem item, Dictionary<string, object> extendedValues)
        {
            // An extended "UID" entry would also land in the SET list here, since nothing removes
            // it.
            return this.UpdateRow(item.UID, this.ItemValues(item, extendedValues), null);
        }

        public bool imethod_9()
        {
            object count = this.DataProvider.ExecuteCommandScalar(this.CreateCommand("SELECT COUNT(*) FROM " + this.DataProvider.EscapeName(this.TableName), new List<object>(), null));
            // Counts all rows; true when the table holds at least one.
            return Convert.ToInt64(count) > 0;
        }

        public bool imethod_7(long uid)
        {
            List<object> values = new List<object>();
            // False when no row has that UID.
            string sql = "DELETE FROM " + this.DataProvider.EscapeName(this.TableName) + " WHERE " + this.Assign("UID", uid, values);
            return this.DataProvider.ExecuteCommandNonQuery(this.CreateCommand(sql, values, null)) > 0;
        }

        private Dictionary<string, object> ItemValues(BaseItem item, Dictionary<string, object> extendedValues)
        {
            // extendedValues must not be null; pass an empty dictionary when there are none. A
            // later key overwrites an earlier one.
            Dictionary<string, object> set = new Dictionary<string, object>();
            set["OwnerID"] = item.OwnerID;
            set["UpdateTime"] = item.UpdateTime;
            set["UserContent"] = item.UserContent;
            foreach (KeyValuePair<string, object> pair in extendedValues)
            {
                set[pair.Key] = pair.Value;
            }
            return set;
        }

        private bool UpdateRow(long uid, Dictionary<string, object> set, DbTransaction transaction)
        {
            List<object> values = new List<object>();
            List<string> assignments = new List<string>();
            foreach (KeyValuePair<string, object> pair in set)
            {
                // The SET values get markers first and the UID gets the last one. With three
                // columns, the SET uses @p0 to @p2 and the WHERE uses @p3.
                assignments.Add(this.Assign(pair.Key, pair.Value, values));
            }
            string sql = "UPDATE " + this.DataProvider.EscapeName(this.TableName) + " SET " + string.Join(",", assignments.ToArray()) + " WHERE " + this.Assign("UID", uid, values);
            // True when the statement reports at least one affected row.
            return this.DataProvider.ExecuteCommandNonQuery(this.CreateCommand(sql, values, transaction)) > 0;
        }

        private static object GetValue(BaseItem item, string column)
        {
            switch (column.ToUpperInvariant())
            {
                case "UID": return item.UID;
                case "OWNERID": return item.OwnerID;
                case "UPDATETIME": return item.UpdateTime;
                case "USERCONTENT": return item.UserContent;
            }
            // Any column outside the four is rejected, and the exception names it.
            throw new ArgumentException(column);
        }

        private string JoinNames(IEnumerable<string> columns)
        {
            List<string> names = new List<string>();
            foreach (string column in columns)
            {
                names.Add(this.DataProvider.EscapeName(column));
            }
            return string.Join(",", names.ToArray());
        }

        private string Marker(object value, List<object> values)
        {
            values.Add(value);
            // The marker's number is the value's index, which CreateCommand relies on when it
            // binds @p0, @p1 and so on in list order.
            return "@p" + (values.Count - 1);
        }

        private string Assign(string column, object value, List<object> values)
        {
            return this.DataProvider.EscapeName(column) + " = " + this.Marker(value, values);
        }

        private QueryCommand CreateCommand(string sql, List<object> values, DbTransaction transaction)
        {
            QueryCommand command = this.DataProvider.CreateCommand(sql, false);
            for (int i = 0; i < values.Count; i++)
            {
                command.AddParameter("@p" + i, values[i]);
            }
            // The transaction is passed to the command only when one is given.
            if (transaction != null)
            {
                command.method_7(transaction);
            }
            return command;
        }
    }

    /// <summary>
    /// A "column = value" filter for ProjectTable.method_65.
    /// </summary>
    public class ColumnFilter
    {
        private string _ColumnName;
        public string ColumnName
        {
            get { return this._ColumnName; }
        }

        private object _Value;
        public object Value
        {
            get { return this._Value; }
        }

        public ColumnFilter(string columnName, object value)
        {
            this._ColumnName = columnName;
            this._Value = value;
        }
    }
}
