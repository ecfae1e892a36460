/*
 * Produces MySQL SQL text and commands for a table-synchronisation dialect built on
 * DatabaseDialect. It covers creating tables, columns, primary keys and indexes, and reading,
 * counting and deleting rows by ranges of a mask column. Range bounds arrive as long values: in
 * Incremental mode they are compared directly against a bigint mask column, while in Merge mode
 * (the default) they are treated as Unix seconds, wrapped in FROM_UNIXTIME, and aggregates are
 * read back through UNIX_TIMESTAMP. The builders read shared base-class state (mstr_TableFullName,
 * mstr_MaskColumnName, the optional extra condition mstr_ColumnFullName, _eSystemVersion), and
 * mode-dependent members throw NotImplementedException for any other mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;

using System.Threading;

using App.DataAccess;
using App.Models;
using App.Modes;
using App.SyncOptions;
using App.SyncServices;
using ns30;

namespace DataConnector.MySql
{
    /// <summary>
    /// Table生成器[MySQL]
    /// </summary>
    internal class MySqlDialect : DatabaseDialect
    {
        /// <summary>
        /// The value type this dialect reports through ValueType; BoxUInt32 hands back a uint boxed
        /// as object to match it.
        /// </summary>
        private static readonly Type valueType = typeof(uint);

        public MySqlDialect(IDatabaseConnector connector, global::System.Threading.CancellationTokenSource cancel) : base(connector,cancel)
        {
        }

        public override bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Source-side mask columns are expected to be plain MySQL timestamp columns, with no size
        /// given.
        /// </summary>
        protected override string DEFAULT_SOURCE_MASK_FIELD_TYPE
        {
            get { return "timestamp"; }
        }

        protected override long? DEFAULT_SOURCE_MASK_FIELD_TYPE_SIZE
        {
            get { return null; }
        }


        /// <summary>
        /// Returns null, so this dialect supplies no fast-set initialisation statement.
        /// </summary>
        protected override string BuildFastSetInit()
        {
            return null;
        }
        
        protected override string GetTimeZoneSetCommand(TimeSpan timeSpan)
        {
            // Builds a MySQL session time-zone statement. The minutes part is made non-negative
            // and padded to two digits (5 becomes "05", -30 becomes "30"), and the hour part is
            // formatted by LongCounter.TimeDifFormat.
            string CMDTEXT = string.Format("set time_zone = '{0}:{1}';"
                , LongCounter.TimeDifFormat( timeSpan.Hours), 
                Math.Abs(timeSpan.Minutes).ToString("D2"));


            return CMDTEXT;
        }


        /// <summary>
        /// Only timestamp qualifies as a mask field, matching DEFAULT_SOURCE_MASK_FIELD_TYPE: whole
        /// seconds, since the ranges compare Unix seconds (a timestamp(3) would lose rows).
        /// Ordinary timestamp checks also accept datetime.
        /// </summary>
        protected override bool IsTimestampColumn(DBColumnInfo info, bool ForMaskField)
        {
            if (ForMaskField)
            {
                switch (info.ColumnType)
                {
                    case "timestamp":
                        // A missing ColumnTypeDisplay counts as a plain timestamp; any display
                        // text containing "(" (a fractional-second precision) is rejected.
                        return info.ColumnTypeDisplay == null || info.ColumnTypeDisplay.IndexOf('(') < 0;
                }
            }
            else
            {
                switch (info.ColumnType)
                {
                    case "timestamp":
                    case "datetime":
                        return true;
                }
            }

            return false;
        }

        protected override bool IsMaskColumn(DBColumnInfo info)
        {
            // Decides which column types may serve as the mask column. Incremental accepts only
            // bigint, Merge accepts timestamp or datetime, and any other mode throws.
            switch (_eSystemVersion)
            {
                default:
                    throw new NotImplementedException();
                case SyncMode.Incremental:
                    {
                        switch (info.ColumnType)
                        {
                            case "bigint":
                                return true;
                        }

                        return false;
                    }
                case SyncMode.Merge:
                    {
                        switch (info.ColumnType)
                        {
                            case "timestamp":
                            case "datetime":
                                return true;
                        }

                        return false;
                    }
            }
        }

        /// <summary>
        /// Must stay in step with IsMaskColumn and FormatIntegerValue, or range bounds will
        /// be compared against the wrong column type.
        /// </summary>
        protected override string DEFAULT_DEST_MASK_FIELD_TYPE
        {
            get
            {
                // Incremental stores raw integer mask values in bigint; Merge stores them as
                // datetime, converted through FROM_UNIXTIME.
                switch (_eSystemVersion)
                {
                    default:
                        throw new NotImplementedException();
                    case SyncMode.Incremental:
                        return "bigint";
                    case SyncMode.Merge:
                        return "datetime";
                }
            }
        }

        protected override long? DEFAULT_DEST_MASK_FIELD_TYPE_SIZE
        {
            get
            {
                // Neither supported mode gives the destination mask column a size, but the switch
                // still throws for unknown modes so that they fail early.
                switch (_eSystemVersion)
                {
                    default:
                        throw new NotImplementedException();
                    case SyncMode.Incremental:
                    case SyncMode.Merge:
                        return null;
                }
            }
        }

        protected override string DEFAULT_SOURCE_MUSID_FIELD_TYPE
        {
            get
            {
                // The MUSID column on the source is an int in both supported modes.
                switch (_eSystemVersion)
                {
                    default:
                        throw new NotImplementedException();
                    case SyncMode.Incremental:
                    case SyncMode.Merge:
                            return "int";
                }
            }
        }

        protected override long? DEFAULT_SOURCE_MUSID_FIELD_TYPE_SIZE
        {
            get
            {
                switch (_eSystemVersion)
                {
                    default:
                        throw new NotImplementedException();
                    case SyncMode.Incremental:
                    case SyncMode.Merge:
                            return null;
                }
            }
        }

        public override Type ValueType
        {
            get { return valueType; }
        }
        /// <summary>
        /// Merge is the default, so Unix-second conversion is the usual path through the range
        /// queries.
        /// </summary>
        public override SyncMode DefaultSyncMode
        {
            get { return SyncMode.Merge; }
        }
        /// <summary>
        /// Not supported by this dialect; calling it throws.
        /// </summary>
        protected override string Cmd_FormatDateTimeValue(long input)
        {
            throw new NotImplementedException();
        }

        protected override long Cmd_FormatDateTimeToInt64(DateTime input)
        {
            throw new NotImplementedException();
        }

        public override string FormatTimestampFromInt64(long input)
        {
            // Wraps Unix seconds for MySQL regardless of mode, e.g. 1000 becomes
            // "FROM_UNIXTIME(1000)".
            return "FROM_UNIXTIME(" + input + ")";
        }

        public override string FormatIntegerValue(long input)
        {
            // Turns a range bound into SQL literal text to suit the destination mask type. For
            // 1000, Incremental yields "1000" and Merge yields "FROM_UNIXTIME(1000)".
            switch (_eSystemVersion)
            {
                default:
                    throw new NotImplementedException();
                case SyncMode.Incremental:
                    return input.ToString();
                case SyncMode.Merge:
                    return "FROM_UNIXTIME(" + input + ")";
            }
        }

        /// <summary>
        /// Returns null, so no identity-insert statement is issued for MySQL.
        /// </summary>
        protected override string IdentityInsertStatement(bool ForCheck)
        {
            return null;
        }
        /// <summary>
        /// Gives a rough byte size per row from TableColumns. Character, binary and bit columns add
        /// their ColumnMaxLen, or 2000 when it is null or below 1, and every other type adds 10.
        /// For example, varchar(50) + int + varchar with no length gives 50 + 10 + 2000 = 2060. A
        /// null or empty column list gives 0.
        /// </summary>
        public override float EstimateRowSize()
        {
            float LENGTH = 0;
            if (TableColumns != null && TableColumns.Count > 0)
            {

                foreach (var item in TableColumns)
                {
                    switch (item.ColumnType)
                    {
                        case "char":
                        case "varchar":
                        case "binary":
                        case "varbinary":
                        case "bit":
                            LENGTH += item.ColumnMaxLen < 1 || item.ColumnMaxLen == null ? 2000 : item.ColumnMaxLen.Value;
                            break;
                        default:
                            LENGTH += 10;
                            break;
                    }

                }

            }
            return LENGTH;
        }

        public override bool HasLargeColumns()
        {
            // Returns true as soon as any column is a medium or long text/blob type; a null or
            // empty column list gives false.
            if (TableColumns != null && TableColumns.Count > 0)
            {
                foreach (var item in TableColumns)
                {
                    switch (item.ColumnType)
                    {
                        case "mediumtext":
                        case "longtext":
                        case "mediumblob":
                        case "longblob":
                            return true;
                    }
                }
            }

            return false;
        }

        public override object BoxUInt32(uint value)
        {
            return value;
        }
        /// <summary>
        /// Adds no MySQL-specific checks and only delegates to the base conversion.
        /// </summary>
        protected override void ConvertTableStruct_CheckNativeDatabase(DBVersion fromVersion, object fromSub, DBVersion toVersion, object toSub, DBColumnInfo c)
        {
            base.ConvertTableStruct_CheckNativeDatabase(fromVersion, fromSub, toVersion, toSub, c);
        }

        protected override string GetEmptySelectSql()
        {
            // "limit 0" returns no rows but still yields the result's column structure.
            // mstr_ColumnFullName fills the WHERE clause.
            return string.Format("select * from {0} where {1} limit 0;", mstr_TableFullName, mstr_ColumnFullName);
        }

        protected override string GetAddPrimaryKeyColumnSql(string IdentityColumn, out DBColumnInfo addedDBColumnInfo)
        {
            // Adds an int AUTO_INCREMENT column and makes it the primary key in a single ALTER
            // TABLE. The out DBColumnInfo describes that new column (int, primary key) so it can
            // be tracked alongside the others.
            string CMDTEXT = string.Format("ALTER TABLE {0} ADD COLUMN {1} int NOT NULL AUTO_INCREMENT ,ADD PRIMARY KEY ({1});", mstr_TableFullName, _connector.EscapeName(IdentityColumn));
            addedDBColumnInfo = new DBColumnInfo();
            addedDBColumnInfo.ColumnName = IdentityColumn;
            addedDBColumnInfo.ColumnType = "int";
            addedDBColumnInfo.IsPrimaryKey = true;
            return CMDTEXT;
        }

        protected override void AppendColumnDefinitions(DBColumnInfoColl cac, StringBuilder tableStruct, StringBuilder primaryKeyList
            , bool haveIdentity, bool IS_FIRST_LINE)
        {
            // Writes one definition per line with a leading comma from the second column on. It
            // also collects the escaped names of primary-key or auto-increment columns,
            // comma-separated, into primaryKeyList.
            for (int i = 0; i < cac.Count; i++)
            {
                DBColumnInfo info = cac[i];
                if (i > 0)
                {
                    tableStruct.Append(",");
                }


                if (info.IsPrimaryKey || info.AutoIncrement != null)
                {
                    if (primaryKeyList.Length > 0)
                    {
                        primaryKeyList.Append(",");
                    }

                    primaryKeyList.Append(_connector.EscapeName(info.ColumnName));
                }

                // The flag passed on is !haveIdentity for non-key columns, or for any column when
                // IS_FIRST_LINE is true; otherwise key columns get false. For example, with
                // haveIdentity false and IS_FIRST_LINE false, key columns get false and others get
                // true.
                tableStruct.AppendLine(ColumnDefinitionBuilder.SqlDatatypeToDbType(info, !info.IsPrimaryKey || IS_FIRST_LINE ? !haveIdentity : false));
            }
        }

        protected override QueryCommand BuildCreateIndex(string fields, string indexName, bool haveIdentity, bool haveNullableColumn
            , bool asc)
        {
            // Builds the index statement. Placeholder {3} is an empty string, {4} is not
            // referenced, and the whole fields string is escaped as one name followed by ASC or
            // DESC. For example, asc=false gives "(... DESC)".
            haveIdentity = false;
            //CREATE [INDEX] index_name ON tbl_name (col_name [(length)],... ) USING index_type 
            string CMDTEXT = string.Format("CREATE {3} INDEX {1} ON {0} ({2} {5}) "
           , mstr_TableFullName, _connector.EscapeName(indexName), _connector.EscapeName(fields)
           , ""
           , null
           , asc ? "ASC" : "DESC"
           );

            return _connector.CreateCommand(CMDTEXT, false);
        }

        protected override string GetAddColumnsSql(DBColumnInfoColl cac, bool IS_FIRST_LINE)
        {
            StringBuilder tableStruct = new StringBuilder();
            // Built for adding columns to an existing table, so the key list goes into a throwaway
            // builder, haveIdentity is false and no PRIMARY KEY clause is emitted.
            tableStruct.AppendLine(string.Format("ALTER TABLE {0} ADD ", mstr_TableFullName));
            AppendColumnDefinitions(cac, tableStruct, new StringBuilder(), false, IS_FIRST_LINE);
            return tableStruct.ToString();
        }

        protected override QueryCommand AddColumnCommand(DBColumnInfo info, bool isTimestamp)
        {
            // For a timestamp column the type helper gets false, and the statement grows into a
            // batch. The batch sets DEFAULT/ON UPDATE CURRENT_TIMESTAMP and then stamps existing
            // rows.
            string CMDTEXT = string.Format("ALTER TABLE {0} ADD {1}", mstr_TableFullName, ColumnDefinitionBuilder.SqlDatatypeToDbType(info, !isTimestamp));
            if (isTimestamp)
            {
                // The update walks rows giving each one @current minus 1, 2, 3… seconds, as @mycnt
                // decrements per row. Existing rows therefore get distinct mask values, all
                // earlier than the time the batch ran.
                CMDTEXT += string.Format(" DEFAULT CURRENT_TIMESTAMP  ON UPDATE CURRENT_TIMESTAMP; set @mycnt = 0;set @current=CURRENT_TIMESTAMP();update {0} set {1} = ADDDATE(@current,INTERVAL  (@mycnt := @mycnt - 1)  second)"
                    , mstr_TableFullName, _connector.EscapeName(info.ColumnName));
            }

            QueryCommand Cmds = _connector.CreateCommand(CMDTEXT, false);
            return Cmds;
        }

        protected override string GetCreateTableSql(DBColumnInfoColl cac, string primaryKeyClause, bool IdentityColumn)
        {

            // The body is built separately so the PRIMARY KEY clause can be appended after the
            // last column with its own comma. IS_FIRST_LINE is false here, so key columns get
            // false from the type helper.
            StringBuilder tableStruct = new StringBuilder();
            tableStruct.AppendLine("CREATE TABLE " + mstr_TableFullName + " (");

            StringBuilder BodyContent = new StringBuilder(); StringBuilder primaryKeyList = new StringBuilder();
            AppendColumnDefinitions(cac, BodyContent, primaryKeyList, IdentityColumn, false);

            if (primaryKeyList.Length > 0)
            {
                string primary = string.Format("PRIMARY KEY({0})", primaryKeyList.ToString());
                BodyContent.Append(",");
                BodyContent.AppendLine(primary);
            }

            tableStruct.Append(BodyContent.ToString());
            tableStruct.Append(")");
            return tableStruct.ToString();
        }
        protected override string BuildTableHints(List<string> indexNames, params string[] ColumnToJoin)
        {
            // With no index names, no hint is produced; otherwise MySQL is told to use only the
            // joined index list via FORCE INDEX.
            if (indexNames == null || indexNames.Count == 0)
            {
                return string.Empty;
            }
            return "FORCE INDEX(" + _connector.JoinNames(indexNames)  + ")";
        }

        protected override string GetMinMaxCountSql(long fromIdentityValue, long toIdentityValue)
        {
            string coreCmd = null;
            // Returns min, max and count (aliases a, b, c) of the mask column between two bounds.
            // Incremental compares raw numbers, e.g. "BETWEEN 100 AND 200". Merge converts the
            // bounds into session variables first and returns min and max as Unix seconds, so the
            // results are integers in both modes.
            switch (_eSystemVersion)
            {
                default:
                    throw new NotImplementedException();
                case SyncMode.Incremental:
                        coreCmd = "SELECT MIN({1}) a,MAX({1}) b,COUNT(*) c FROM {0} {2} WHERE {1} BETWEEN {3} AND {4} {5}";
                        break;
                case SyncMode.Merge:
                        coreCmd = "SET @VAR_A=FROM_UNIXTIME({3});SET @VAR_B=FROM_UNIXTIME({4});SELECT UNIX_TIMESTAMP(MIN({1})) a,UNIX_TIMESTAMP(MAX({1})) b,COUNT(*) c FROM {0} {2} WHERE {1} BETWEEN @VAR_A AND @VAR_B {5}";
                        break;
            }

            // Cmd_ForChkpt(true) is placed directly after the table name. The optional extra
            // condition is appended with AND, and a null argument formats as empty text.
            string CMDTEXT = string.Format(coreCmd,
                mstr_TableFullName, mstr_MaskColumnName, Cmd_ForChkpt(true), fromIdentityValue, toIdentityValue, mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName);

            return CMDTEXT;
        }

        protected override string GetMinMaxSql()
        {

            // Returns min and max as Unix seconds whatever the mode. The extra condition is
            // introduced with "where" because there is no other WHERE clause here.
            string CMDTEXT = string.Format("SELECT UNIX_TIMESTAMP(MIN({1})) a,UNIX_TIMESTAMP(MAX({1})) b,COUNT(*) c FROM {0} {2} {3}"
                , mstr_TableFullName  //{0}
                , mstr_MaskColumnName   //{1}
                 , Cmd_ForChkpt(true)   //{2}
                , mstr_ColumnFullName == null ? null : " where " + mstr_ColumnFullName    //{3} 追加条件
                );

            return CMDTEXT;
        }

        protected override string GetTopNMaxSql(long fromIdentityValue
            , int TOP, long LastValue_for_eachtime)
        {

            // The inner query takes at most TOP mask values in ascending order within the
            // Unix-second range. The outer query returns the largest of them (m2) and how many
            // were taken (c). A c below TOP means the whole range held fewer rows than TOP.
            string CMDTEXT = @"SELECT UNIX_TIMESTAMP(MAX(a)) m2,COUNT(*) c FROM (SELECT {0} a FROM {2} {3} WHERE {0} BETWEEN FROM_UNIXTIME({4}) AND FROM_UNIXTIME({5}) {6} ORDER BY {0} LIMIT {1}) TAB_1";

            string ret = string.Format(CMDTEXT, mstr_MaskColumnName, TOP, mstr_TableFullName, Cmd_ForChkpt(true), fromIdentityValue, LastValue_for_eachtime, mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName);

            return ret;

        }

        protected override string GetMaxCountSql(long fromIdentityValue, long toIdentityValue, long BigestIdentityValue)
        {
            string coreCmd = null;
            // Same shape as GetMinMaxCountSql but without MIN. Placeholder {1} is filled with 0,
            // and neither template refers to it.
            switch (_eSystemVersion)
            {
                default:
                    throw new NotImplementedException();
                case SyncMode.Incremental:
                        coreCmd = "SELECT MAX({0}) b,COUNT(*) c FROM {2} {3} WHERE {0} BETWEEN {4} AND {5} {6}";
                        break;
                case SyncMode.Merge:
                        coreCmd = "SET @VAR_A=FROM_UNIXTIME({4});SET @VAR_B=FROM_UNIXTIME({5});SELECT UNIX_TIMESTAMP(MAX({0})) b,COUNT(*) c FROM {2} {3} WHERE {0} BETWEEN @VAR_A AND @VAR_B {6}";
                        break;
            }

            string CMDTEXT = string.Format(coreCmd,
                mstr_MaskColumnName
                , 0, mstr_TableFullName, Cmd_ForChkpt(true)
                  , fromIdentityValue, toIdentityValue
                  , mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName
                  );

            return CMDTEXT;
        }


        protected override string GetDeleteRangeSql(long from, long to, bool haveContinue)
        {
            string coreCmd = null;
            // With haveContinue true, rows inside the range are deleted; with false, "NOT" deletes
            // rows outside it. Rows whose mask is NULL match neither form, and GetDeleteNullSql
            // removes those separately.
            switch (_eSystemVersion)
            {
                default:
                    throw new NotImplementedException();
                case SyncMode.Incremental:
                        coreCmd = "DELETE FROM {0} WHERE {1} {2} BETWEEN {3} AND {4} {5}";
                        break;
                case SyncMode.Merge:
                        coreCmd = "DELETE FROM {0} WHERE {1} {2} BETWEEN FROM_UNIXTIME({3}) AND FROM_UNIXTIME({4}) {5}";
                        break;
            }

            string CMDTEXT = string.Format(coreCmd, mstr_TableFullName, mstr_MaskColumnName
                                                , haveContinue ? "" : "NOT"
                                                , from, to
                                                , mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName);
            return CMDTEXT;
        }


        /// <summary>
        /// 假定表中存在条件字段MUSID，且其值应在指定的条件范围内，否则放弃删除
        /// </summary>
        protected override string GetDeleteRangeInSql(FilterSet.RangeFilter ccr)
        {
            string coreCmd = null;
            // The deleted rows must satisfy both the range test and the IN test. MUSID_COER is
            // inserted verbatim as the IN list, so it must already be valid SQL list text.
            switch (_eSystemVersion)
            {
                default:
                    throw new NotImplementedException();
                case SyncMode.Incremental:
                        coreCmd = "DELETE FROM {0} WHERE {1} BETWEEN {2} AND {3} AND {1} IN ({4}) {5}";
                        break;
                case SyncMode.Merge:
                        coreCmd = "DELETE FROM {0} WHERE {1} BETWEEN FROM_UNIXTIME({2}) AND FROM_UNIXTIME({3}) AND {1} IN ({4}) {5}";
                        break;
            }

            string CMDTEXT = string.Format(coreCmd, mstr_TableFullName, mstr_MaskColumnName
                                               , ccr.FIRST_TIME, ccr.LAST_TIME, ccr.MUSID_COER
                                               , mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName);
            return CMDTEXT;
        }

        protected override string GetDeleteNullSql()
        {
            // Removes rows whose mask column is NULL, limited by the optional extra condition.
            string CMDTEXT = string.Format("DELETE FROM {0} WHERE {1} IS NULL {2}", mstr_TableFullName, mstr_MaskColumnName, (mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName));

            return CMDTEXT;
        }
        protected override string GetSelectOrderedSql(long from, long to, string ExtralColumns, bool allFields)
        {
            string coreCmd = null;
            // With allFields true the Unix-second template is used regardless of mode; otherwise
            // the template follows the mode. Rows come back ordered by the mask column.
            if (allFields)
            {
                coreCmd = "SELECT UNIX_TIMESTAMP({0}) {5} FROM {1} {2} WHERE {0} BETWEEN FROM_UNIXTIME({3}) AND FROM_UNIXTIME({4}) {6} ORDER BY {0}";
            }
            else
            {
                switch (_eSystemVersion)
                {
                    default:
                        throw new NotImplementedException();
                    case SyncMode.Incremental:
                            coreCmd = "SELECT {0} {5} FROM {1} {2} WHERE {0} BETWEEN {3} AND {4} {6} ORDER BY {0}";
                            break;
                    case SyncMode.Merge:
                            coreCmd = "SELECT UNIX_TIMESTAMP({0}) {5} FROM {1} {2} WHERE {0} BETWEEN FROM_UNIXTIME({3}) AND FROM_UNIXTIME({4}) {6} ORDER BY {0}";
                            break;
                }
            }

            // Cmd_ForChkpt(false) is used here, unlike the aggregate queries. Extra columns are
            // prefixed with a comma only when non-empty.
            string CMDTEXT = string.Format(coreCmd, mstr_MaskColumnName, mstr_TableFullName
                                               , Cmd_ForChkpt(false)
                                              , from, to
                                              , string.IsNullOrEmpty(ExtralColumns) ? null : "," + ExtralColumns
                                              , this.mstr_ColumnFullName == null ? null : " AND " + this.mstr_ColumnFullName);
            return CMDTEXT;
        }

        protected override string GetSelectRangeSql(string CheckPoint, long from, long to)
        {
            // A null CheckPoint selects all columns. Bounds are always wrapped in FROM_UNIXTIME,
            // so this assumes a time-typed mask column.
            string CMDTEXT = string.Format("SELECT {0} FROM {1} {2} WHERE {3} BETWEEN FROM_UNIXTIME({4}) AND FROM_UNIXTIME({5}) {6}"
                , CheckPoint == null ? "*" : CheckPoint, mstr_TableFullName
                , Cmd_ForChkpt(false), mstr_MaskColumnName
                , from, to
                , mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName);

            return CMDTEXT;
        }

        protected override string GetSelectRangeInSql(string CheckPoint, FilterSet.RangeFilter ccr)
        {
            // Like GetSelectRangeSql, with an added IN test on the mask column against the
            // verbatim MUSID_COER list.
            string CMDTEXT = string.Format("SELECT {0} FROM {1} {2} WHERE {3} BETWEEN FROM_UNIXTIME({4}) AND FROM_UNIXTIME({5}) AND {3} IN({6}) {7}"
                , CheckPoint == null ? "*" : CheckPoint, mstr_TableFullName
                , Cmd_ForChkpt(false), mstr_MaskColumnName
                , ccr.FIRST_TIME, ccr.LAST_TIME
                , ccr.MUSID_COER
                , mstr_ColumnFullName == null ? null : " AND " + mstr_ColumnFullName);

            return CMDTEXT;
        }

        protected override string GetEqualityCondition(string identColumn, long ident)
        {
            // identColumn is inserted as given, without escaping, e.g. ("id", 42) gives "id=42".
            return string.Format("{0}={1}", identColumn, ident);
        }
        protected override QueryCommand CreateSelectCommand(string selectColumns, string[] RecordIdentColumns)
        {
            StringBuilder cmdformat = new StringBuilder();
            int iCount = 0;
            // Builds "col0=?PS_0 AND col1=?PS_1 …" with escaped names, numbered in array order.
            foreach (string columnName in RecordIdentColumns)
            {
                if (cmdformat.Length > 0) { cmdformat.Append(" AND "); }
                string ps_x = "?PS_" + (iCount++);
                cmdformat.Append(_connector.EscapeName(columnName) + "=" + ps_x);
            }
            {

                QueryCommand Cmds;
                Cmds = _connector.CreateCommand(string.Format(@"SELECT {0} FROM {1} WHERE {2}"
                 , selectColumns, mstr_TableFullName, cmdformat.ToString()), false);

                // The counter restarts so the added parameter names match the placeholders one for
                // one. Each parameter starts as null for the caller to set before executing.
                iCount = 0;
                foreach (string ele in RecordIdentColumns)
                {
                    Cmds.AddParameter("?PS_" + (iCount++), null);
                }

                return Cmds;
            }
        }

        protected override QueryCommand CreateDeleteCommand(string[] RecordIdentColumns)
        {
            StringBuilder cmdformat = new StringBuilder();
            int iCount = 0;
            // Same placeholder scheme as CreateSelectCommand; in the format below, argument {0}
            // (null) is not referenced.
            foreach (string columnName in RecordIdentColumns)
            {
                if (cmdformat.Length > 0) { cmdformat.Append(" AND "); }
                string ps_x = "?PS_" + (iCount++);
                cmdformat.Append(_connector.EscapeName(columnName) + "=" + ps_x);
            }
            {

                QueryCommand Cmds;
                Cmds = _connector.CreateCommand(string.Format(@"DELETE FROM {1} WHERE {2}"
                 , null, mstr_TableFullName, cmdformat.ToString()), false);
                iCount = 0;
                foreach (string ele in RecordIdentColumns)
                {
                    Cmds.AddParameter("?PS_" + (iCount++), null);
                }

                return Cmds;
            }
        }


        /// <summary>
        /// Reports that no temporary query table exists, and the create and close members below
        /// return null, so no temporary-table SQL is produced for MySQL.
        /// </summary>
        protected override bool ALL_QUERY_TEMP_TABLE_EXIST(string objectName)
        {
            return false;
        }

        protected override string ALL_QUERY_TEMP_TABLE_CREATE(string objectName)
        {
            return null;
        }

        protected override string ALL_QUERY_TEMP_TABLE_CLOSE(string objectName)
        {
            return null;
        }
    }
}
