/*
 * Binds one table of a sync item to a database connector and carries out the generic sync steps,
 * while the abstract members supply each dialect's SQL and type choices. Synchronize must run
 * first: it sets the escaped table name, the combined condition and the effective mode. SetFlags
 * then loads TableColumns, which the mask, key and source-id methods read and extend in place. The
 * range methods store sampled mask bounds in options, read ordered mask values, and merge source
 * against target into copy and delete sets. The data methods then delete, read and insert rows one
 * range or one key at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Threading;

using App.DataAccess;
using App.Modes;
using App.SyncOptions;
using ns27;
using ns48;
using ns49;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;

namespace App.SyncServices
{
    /// <summary>
    /// One table of a sync item (source or target). The base runs the sync steps DbSyncWorker asks
    /// for; the dialects supply the SQL. Mask values travel as long: Unix seconds for MySQL
    /// timestamps, the row version as BIGINT for SQL Server.
    /// </summary>
    internal abstract class DatabaseDialect : ISyncTable
    {
        /// <summary>
        /// Every statement, query, adapter and transaction of this table goes through this
        /// connector.
        /// </summary>
        protected IDatabaseConnector _connector;
        /// <summary>
        /// The key-by-key loops check this token before each key, so a cancel stops them between
        /// keys.
        /// </summary>
        protected CancellationTokenSource _cancel;
        /// <summary>The escaped full name of the table.</summary>
        protected string mstr_TableFullName;
        /// <summary>The escaped mask column.</summary>
        protected string mstr_MaskColumnName;
        /// <summary>The extra condition ANDed into every statement (item filter, exchange filter, own source id); null for none.</summary>
        protected string mstr_ColumnFullName;
        /// <summary>The effective mode: the source's native mode, on both tables.</summary>
        protected SyncMode _eSystemVersion;
        /// <summary>1970-01-01 in the session's time zone.</summary>
        protected DateTime dateTime_0 = new DateTime(1970, 1, 1);
        /// <summary>
        /// Null until SetFlags runs; the add-column methods append to it, and SetNamedOption
        /// replaces it.
        /// </summary>
        protected DBColumnInfoColl TableColumns;
        /// <summary>
        /// Set by Synchronize; IsValueEqual reads its version to choose the lowest date it accepts.
        /// </summary>
        protected ISyncTable PeerTable;

        private string database;
        private string schema;
        private string table;
        private string label;
        /// <summary>
        /// The raw item condition, returned by Key; Synchronize also ANDs it into
        /// mstr_ColumnFullName.
        /// </summary>
        private string whereConds;
        private string maskName;
        /// <summary>
        /// TryApply records the name even when the column is absent, so Filter reports it either
        /// way.
        /// </summary>
        private string sourceIdColumn;
        /// <summary>
        /// Keeps RestrictToSource from ANDing the equality condition a second time when TryApply or
        /// ApplyChange runs again.
        /// </summary>
        private bool restrictedToSource;
        /// <summary>
        /// Counts the dates IsValueEqual rejects; Start resets it to zero.
        /// </summary>
        private int priority;
        /// <summary>
        /// Decides whether InitSession sends the dialect's fast-set statement.
        /// </summary>
        private bool isPaused;
        /// <summary>
        /// Start adds it to the 1970 epoch and it is handed to the dialect's time-zone command.
        /// </summary>
        private TimeSpan timeout = TimeSpan.Zero;
        /// <summary>
        /// CommitRange writes the sampled MIN, MAX and COUNT here, and forward ComputeRange reads
        /// the MAX back as its upper bound.
        /// </summary>
        private readonly SyncSettings options = new SyncSettings();
        /// <summary>
        /// Names of the indexes that SetOption found or created on the mask column, kept without
        /// duplicates and turned into a table hint by Cmd_ForChkpt.
        /// </summary>
        private readonly List<string> maskIndexNames = new List<string>();

        protected DatabaseDialect(IDatabaseConnector connector, CancellationTokenSource cancel)
        {
            this._connector = connector;
            this._cancel = cancel;
        }

        #region slots of the dialects

        /// <summary>Whether the table may be altered and indexed.</summary>
        public virtual bool IsEnabled
        {
            // The base reports false; a dialect overrides this to allow changes.
            get { return false; }
        }

        /// <summary>
        /// SetTableFlag uses the source type and size for a source mask column; SetTableFlag and
        /// LoadColumns use the dest pair for a target mask column.
        /// </summary>
        protected abstract string DEFAULT_SOURCE_MASK_FIELD_TYPE { get; }
        protected abstract long? DEFAULT_SOURCE_MASK_FIELD_TYPE_SIZE { get; }
        protected abstract string BuildFastSetInit();
        protected abstract string GetTimeZoneSetCommand(TimeSpan timeSpan);
        protected abstract bool IsTimestampColumn(DBColumnInfo info, bool forMaskField);
        protected abstract bool IsMaskColumn(DBColumnInfo info);
        protected abstract string DEFAULT_DEST_MASK_FIELD_TYPE { get; }
        protected abstract long? DEFAULT_DEST_MASK_FIELD_TYPE_SIZE { get; }
        /// <summary>
        /// ApplyChange builds the source-id column from this type and size.
        /// </summary>
        protected abstract string DEFAULT_SOURCE_MUSID_FIELD_TYPE { get; }
        protected abstract long? DEFAULT_SOURCE_MUSID_FIELD_TYPE_SIZE { get; }
        public abstract Type ValueType { get; }
        public abstract SyncMode DefaultSyncMode { get; }
        protected abstract string Cmd_FormatDateTimeValue(long input);
        /// <summary>
        /// ToLong calls this for each DateTime cell, so mask values read as dates become the same
        /// long form the range SQL takes.
        /// </summary>
        protected abstract long Cmd_FormatDateTimeToInt64(DateTime input);
        /// <summary>A mask value as SQL literal in the source form.</summary>
        public abstract string FormatTimestampFromInt64(long value);
        /// <summary>A mask value as SQL literal in the target form of the current mode.</summary>
        public abstract string FormatIntegerValue(long value);
        /// <summary>
        /// A null result means the dialect has no such statement, and SetOptions then does nothing.
        /// </summary>
        protected abstract string IdentityInsertStatement(bool enable);
        public abstract float EstimateRowSize();
        public abstract bool HasLargeColumns();
        public abstract object BoxUInt32(uint value);

        /// <summary>
        /// MapColumns calls this hook for every column, even when both versions are equal; the base
        /// does nothing.
        /// </summary>
        protected virtual void ConvertTableStruct_CheckNativeDatabase(DBVersion fromVersion, object fromSub, DBVersion toVersion, object toSub, DBColumnInfo c)
        {
        }

        protected virtual void ConvertTableStruct_ConvStruct_NotFoundItem(string fromSubVer, string toSubVer, DBColumnInfo c, string findType)
        {
            // A dialect that does not override this makes MapColumns stop at the first column with
            // no type mapping, passing the lower-cased type and the target version name.
            throw new ns53.SchemaException(findType, toSubVer);
        }

        /// <summary>
        /// Cancel runs this statement and discards the result.
        /// </summary>
        protected abstract string GetEmptySelectSql();
        protected abstract string GetAddPrimaryKeyColumnSql(string identityColumn, out DBColumnInfo addedColumn);
        protected abstract void AppendColumnDefinitions(DBColumnInfoColl columns, StringBuilder definitions, StringBuilder primaryKeys, bool haveIdentity, bool addingColumns);
        protected abstract QueryCommand BuildCreateIndex(string column, string indexName, bool unique, bool clustered, bool asc);
        protected abstract string GetAddColumnsSql(DBColumnInfoColl columns, bool addingColumns);
        protected abstract QueryCommand AddColumnCommand(DBColumnInfo info, bool isTimestamp);
        protected abstract string GetCreateTableSql(DBColumnInfoColl columns, string primaryKeyClause, bool haveIdentity);
        protected abstract string BuildTableHints(List<string> indexNames, params string[] hints);
        /// <summary>
        /// CommitRange and ComputeRange read the result columns "a", "b" and "c" by name, and
        /// GetTopNMaxSql must also return "c" and "m2", so each dialect has to alias its aggregates
        /// that way.
        /// </summary>
        protected abstract string GetMinMaxCountSql(long from, long to);
        protected abstract string GetMinMaxSql();
        protected abstract string GetTopNMaxSql(long from, int top, long upper);
        protected abstract string GetMaxCountSql(long from, long to, long biggest);
        /// <summary>
        /// inside=true deletes the rows in [from,to] (CountKeyRows); inside=false deletes the rows
        /// outside it (CountRows).
        /// </summary>
        protected abstract string GetDeleteRangeSql(long from, long to, bool inside);
        protected abstract string GetDeleteRangeInSql(FilterSet.RangeFilter range);
        protected abstract string GetDeleteNullSql();
        /// <summary>
        /// Rows must come back ordered by mask with the mask as column 0: TryReadRow reads only
        /// that column, and TryReadNamedRow treats every later column as key.
        /// </summary>
        protected abstract string GetSelectOrderedSql(long from, long to, string extraColumns, bool sourceForm);
        protected abstract string GetSelectRangeSql(string columns, long from, long to);
        protected abstract string GetSelectRangeInSql(string columns, FilterSet.RangeFilter range);
        protected abstract string GetEqualityCondition(string column, long value);
        /// <summary>
        /// SetKeyValues fills the command's parameters by position, so both commands must declare
        /// one parameter per key column in keyColumns order.
        /// </summary>
        protected abstract QueryCommand CreateSelectCommand(string columns, string[] keyColumns);
        protected abstract QueryCommand CreateDeleteCommand(string[] keyColumns);
        protected abstract bool ALL_QUERY_TEMP_TABLE_EXIST(string objectName);
        protected abstract string ALL_QUERY_TEMP_TABLE_CREATE(string objectName);
        protected abstract string ALL_QUERY_TEMP_TABLE_CLOSE(string objectName);

        /// <summary>The table hint built from the indexes on the mask column ("" for none).</summary>
        protected string Cmd_ForChkpt(bool forCount)
        {
            // The hint list stays empty until SetOption has run for the mask column.
            return BuildTableHints(this.maskIndexNames);
        }

        #endregion

        #region ISyncTable properties

        public int Priority
        {
            get { return this.priority; }
        }

        public IDatabaseConnector Connector
        {
            get { return this._connector; }
        }

        public string Label
        {
            get { return this.label; }
        }

        public DBVersion SourceVersion
        {
            // Source and target version, and the native connection below, all come from the one
            // connector this object holds.
            get { return this._connector.Version; }
        }

        public DBVersion TargetVersion
        {
            get { return this._connector.Version; }
        }

        /// <summary>The server's sub-version.</summary>
        public object SourceKey
        {
            get { return this._connector.GetNativeConnection(); }
        }

        public object TargetKey
        {
            get { return this._connector.GetNativeConnection(); }
        }

        public DBColumnInfoColl Columns
        {
            get { return this.TableColumns; }
        }

        /// <summary>The raw name of the mask column.</summary>
        public string SourceName
        {
            get { return this.maskName; }
        }

        public string TargetName
        {
            get { return this.table; }
        }

        /// <summary>The raw name of the source-id column.</summary>
        public string Filter
        {
            get { return this.sourceIdColumn; }
        }

        public SyncMode SourceMode
        {
            // The dialect's fixed default, while TargetMode is the mode Synchronize chose for both
            // sides.
            get { return this.DefaultSyncMode; }
        }

        public SyncMode TargetMode
        {
            get { return this._eSystemVersion; }
        }

        public SyncSettings Options
        {
            get { return this.options; }
        }

        /// <summary>The session's offset from UTC.</summary>
        public TimeSpan Timeout
        {
            get { return this.timeout; }
            set { this.timeout = value; }
        }

        /// <summary>The item's own WHERE condition.</summary>
        public string Key
        {
            get { return this.whereConds; }
        }

        public bool IsPaused
        {
            get { return this.isPaused; }
            set { this.isPaused = value; }
        }

        #endregion

        #region preparation

        /// <summary>
        /// The full name is escaped by the connector, and the label joins only the parts that are
        /// set.
        /// </summary>
        public void Synchronize(ISyncTable peer, SyncDirection direction, bool bulk, string database, string schema, string table, string whereConds, string exchangeFilter, int retries)
        {
            this.PeerTable = peer;
            this.database = database;
            this.schema = schema;
            this.table = table;
            this.whereConds = whereConds;
            this.mstr_TableFullName = this._connector.FormatFilter(database, schema, table);
            List<string> parts = new List<string>();
            // For example, database "shop", schema null and table "orders" give the label
            // "shop.orders".
            foreach (string part in new string[] { database, schema, table })
            {
                if (!string.IsNullOrEmpty(part)) parts.Add(part);
            }
            this.label = string.Join(".", parts.ToArray());
            // Cleared first, so a repeated Synchronize rebuilds the condition from the two inputs
            // instead of stacking them onto the previous one.
            this.mstr_ColumnFullName = null;
            AddCondition(whereConds);
            AddCondition(exchangeFilter);
            // With direction Source the table takes its own DefaultSyncMode; otherwise it takes
            // the peer's SourceMode, so both tables run in the source's mode.
            this._eSystemVersion = (direction == SyncDirection.Source ? (ISyncTable)this : peer).SourceMode;
        }

        private void AddCondition(string condition)
        {
            // A null or empty condition leaves the combined condition unchanged, so the combined
            // condition stays null when no condition is given.
            if (string.IsNullOrEmpty(condition)) return;
            // Each part is wrapped in parentheses so an OR inside it cannot escape the AND; "a=1"
            // then "b>2" give "(a=1) AND (b>2)".
            this.mstr_ColumnFullName = this.mstr_ColumnFullName == null ? "(" + condition + ")" : this.mstr_ColumnFullName + " AND (" + condition + ")";
        }

        /// <summary>Resets the run counters and prepares the session (session settings, time zone).</summary>
        public void Start()
        {
            this.priority = 0;
            // The epoch is shifted by the session offset: a timeout of +02:00 gives 1970-01-01
            // 02:00.
            this.dateTime_0 = new DateTime(1970, 1, 1).Add(this.timeout);
            InitSession();
        }

        /// <summary>
        /// The fast-set statement (SET NOCOUNT ON on SQL Server) runs only for paused tables (bulk
        /// mode): it hides the affected-row counts the clean and delete steps report.
        /// </summary>
        private void InitSession()
        {
            // The fast-set statement is requested only for paused tables; null from the dialect
            // means nothing is sent.
            string init = this.isPaused ? BuildFastSetInit() : null;
            if (init != null) this._connector.ExecuteNonQuery(init);
            // The time-zone command is sent on every session preparation, paused or not, whenever
            // the dialect supplies one.
            string zone = GetTimeZoneSetCommand(this.timeout);
            if (zone != null) this._connector.ExecuteNonQuery(zone);
        }

        public TimeSpan GetElapsed()
        {
            // Reads the value back from the connector rather than from the cached timeout field.
            return this._connector.GetTimeout();
        }

        public void SetElapsed(TimeSpan elapsed)
        {
            // The command runs before the field is updated, so if it throws, timeout keeps its
            // previous value.
            string zone = GetTimeZoneSetCommand(elapsed);
            if (zone != null) this._connector.ExecuteNonQuery(zone);
            this.timeout = elapsed;
        }

        /// <summary>Loads the table's columns; an absent table gives an empty list.</summary>
        public void SetFlags(string connAddress, bool useAutoIncrement, bool cacheStruct)
        {
            // A null result becomes an empty collection, so the later loops over TableColumns find
            // nothing instead of throwing.
            this.TableColumns = ReadColumns() ?? new DBColumnInfoColl();
        }

        private DBColumnInfoColl ReadColumns()
        {
            return SchemaReader.Create(this._connector).GetColumns(this.database, this.schema, this.table, true, true, true);
        }

        private static DBColumnInfo FindColumn(DBColumnInfoColl columns, string name)
        {
            if (columns == null) return null;
            foreach (DBColumnInfo column in columns)
            {
                // The match ignores case and the first match wins; a null collection or no match
                // gives null.
                if (string.Equals(column.ColumnName, name, StringComparison.OrdinalIgnoreCase)) return column;
            }
            return null;
        }

        private void SetMask(string name)
        {
            this.maskName = name;
            // The raw name is kept for comparisons and for SourceName; the escaped form goes into
            // SQL.
            this.mstr_MaskColumnName = this._connector.EscapeName(name);
        }

        /// <summary>Picks the first native row-version column as mask.</summary>
        public bool IsBusy()
        {
            // Columns are tried in TableColumns order; with none suitable, the mask stays unset
            // and the result is false.
            foreach (DBColumnInfo column in this.TableColumns)
            {
                if (IsTimestampColumn(column, true))
                {
                    SetMask(column.ColumnName);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the named column exists and can serve as mask of this side. bad is true when it
        /// exists but has an unusable type.
        /// </summary>
        public bool TryReadFlag(string name, bool isSource, out bool bad)
        {
            bad = false;
            DBColumnInfo column = FindColumn(this.TableColumns, name);
            if (column == null) return false;
            // A source mask must have the dialect's timestamp type, while a target mask only has
            // to pass IsMaskColumn.
            if (isSource ? IsTimestampColumn(column, true) : IsMaskColumn(column))
            {
                SetMask(column.ColumnName);
                return true;
            }
            bad = true;
            return false;
        }

        /// <summary>Adds the mask column.</summary>
        public void SetTableFlag(string name, bool isSource)
        {
            DBColumnInfo info = new DBColumnInfo();
            info.ColumnName = name;
            // A source mask is added as the not-nullable source type; a target mask is added as
            // the nullable dest type.
            info.ColumnType = isSource ? DEFAULT_SOURCE_MASK_FIELD_TYPE : DEFAULT_DEST_MASK_FIELD_TYPE;
            info.ColumnMaxLen = isSource ? DEFAULT_SOURCE_MASK_FIELD_TYPE_SIZE : DEFAULT_DEST_MASK_FIELD_TYPE_SIZE;
            info.ColumnNullable = !isSource;
            // The column is recorded in TableColumns and becomes the mask only after the ALTER
            // succeeds, so a failing command leaves both unchanged.
            this._connector.ExecuteCommandNonQuery(AddColumnCommand(info, isSource));
            this.TableColumns.Add(info);
            SetMask(name);
        }

        /// <summary>
        /// Indexes the column unless an index already starts with it. Indexes on the mask column
        /// are used as table hints.
        /// </summary>
        public void SetOption(string columnName, bool isSourceMask)
        {
            string indexName = null;
            DBIndexInfoColl indexes = SchemaReader.Create(this._connector).GetIndexes(this.database, this.schema, this.table, true);
            if (indexes != null)
            {
                foreach (DBIndexInfo index in indexes)
                {
                    // Only an index's leading column counts: a composite index that starts with
                    // the column is reused, one that merely contains it is not.
                    if (index.ColumnsColl != null && index.ColumnsColl.Count > 0 && string.Equals(index.ColumnsColl[0].ColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                    {
                        indexName = index.IndexName;
                        break;
                    }
                }
            }
            if (indexName == null)
            {
                // For example column "ts" gets the non-unique, non-clustered, ascending index
                // "IX_SYNC_ts".
                indexName = "IX_SYNC_" + columnName;
                this._connector.ExecuteCommandNonQuery(BuildCreateIndex(columnName, indexName, false, false, true));
            }
            // Only an index on the current mask becomes a hint, so the mask must be set before
            // SetOption runs for it.
            if (string.Equals(columnName, this.maskName, StringComparison.OrdinalIgnoreCase) && !this.maskIndexNames.Contains(indexName))
            {
                this.maskIndexNames.Add(indexName);
            }
        }

        public string[] GetKeys()
        {
            List<string> keys = new List<string>();
            // Keys come back in column order; a table with no primary key gives an empty array.
            foreach (DBColumnInfo column in this.TableColumns)
            {
                if (column.IsPrimaryKey) keys.Add(column.ColumnName);
            }
            return keys.ToArray();
        }

        /// <summary>Adds an auto-increment primary key column.</summary>
        public void SetSource(string columnName)
        {
            DBColumnInfo added;
            string sql = GetAddPrimaryKeyColumnSql(columnName, out added);
            this._connector.ExecuteNonQuery(sql);
            // The dialect reports the column it added, and that column is recorded only after the
            // statement succeeds.
            this.TableColumns.Add(added);
        }

        /// <summary>The columns converted to the target database's types.</summary>
        public DBColumnInfoColl MapColumns(DBColumnInfoColl columns, DBVersion fromVersion, object fromKey, DBVersion toVersion, object toKey)
        {
            DBColumnInfoColl result = new DBColumnInfoColl();
            foreach (DBColumnInfo source in columns)
            {
                // Each column is cloned first, so the caller's collection is never changed by the
                // mapping.
                DBColumnInfo c = CloneColumn(source);
                if (fromVersion != toVersion)
                {
                    // A null type is looked up as "", and the lookup uses the lower-cased type.
                    string type = (c.ColumnType ?? "").ToLowerInvariant();
                    string spec = ColumnTypeMap.Find(fromVersion, toVersion, c, type);
                    if (spec != null)
                    {
                        ColumnTypeMap.Apply(c, spec);
                    }
                    else
                    {
                        ConvertTableStruct_ConvStruct_NotFoundItem(fromVersion.ToString(), toVersion.ToString(), c, type);
                    }
                }
                // Runs even when both versions are equal and the type lookup was skipped.
                ConvertTableStruct_CheckNativeDatabase(fromVersion, fromKey, toVersion, toKey, c);
                result.Add(c);
            }
            return result;
        }

        internal static DBColumnInfo CloneColumn(DBColumnInfo source)
        {
            DBColumnInfo c = new DBColumnInfo();
            c.TableCatalog = source.TableCatalog;
            c.TableSchema = source.TableSchema;
            c.TableName = source.TableName;
            c.ColumnName = source.ColumnName;
            c.ColumnType = source.ColumnType;
            c.ColumnType_Converted = source.ColumnType_Converted;
            c.ColumnTypeDisplay = source.ColumnTypeDisplay;
            c.IsPrimaryKey = source.IsPrimaryKey;
            c.ColumnMaxLen = source.ColumnMaxLen;
            c.ColumnPrecision = source.ColumnPrecision;
            c.ColumnScale = source.ColumnScale;
            c.ColumnNullable = source.ColumnNullable;
            c.Description = source.Description;
            c.DefaultValue = source.DefaultValue;
            c.AppendData = source.AppendData;
            c.IsSigined = source.IsSigined;
            c.ExtraData = source.ExtraData;
            // A new AutoIncrement object is made so the clone never shares it with the source
            // column.
            if (source.AutoIncrement != null)
            {
                c.AutoIncrement = new DBColumnInfo_AutoIncrement();
                c.AutoIncrement.ColumnName = source.AutoIncrement.ColumnName;
                c.AutoIncrement.SeedValue = source.AutoIncrement.SeedValue;
                c.AutoIncrement.IncrValue = source.AutoIncrement.IncrValue;
            }
            return c;
        }

        /// <summary>
        /// Creates the missing target table; its mask column takes the target mask type of the
        /// current mode.
        /// </summary>
        public void LoadColumns(DBColumnInfoColl columns, string sourceMaskName, bool isMultiSource, string destMaskName, bool refresh)
        {
            // The lookup ignores case; when the mask is absent it is appended to the caller's
            // collection, which is changed in place.
            DBColumnInfo mask = FindColumn(columns, destMaskName);
            if (mask == null)
            {
                mask = new DBColumnInfo();
                mask.ColumnName = destMaskName;
                columns.Add(mask);
            }
            // Every type, key and default property is reset, so a source mask definition, such as
            // a non-null timestamp, never carries over; the target gets a nullable dest-type
            // column instead.
            mask.ResetPartInfo();
            mask.ColumnType = DEFAULT_DEST_MASK_FIELD_TYPE;
            mask.ColumnTypeDisplay = null;
            mask.ColumnMaxLen = DEFAULT_DEST_MASK_FIELD_TYPE_SIZE;
            mask.ColumnNullable = true;
            mask.IsPrimaryKey = false;
            mask.AutoIncrement = null;
            mask.DefaultValue = null;
            mask.ExtraData = null;
            mask.IsSigined = 0;
            // The table is created with no primary-key clause and no identity, whatever flags the
            // incoming columns carry.
            this._connector.ExecuteNonQuery(GetCreateTableSql(columns, null, false));
        }

        /// <summary>Adds the given columns the target table lacks.</summary>
        public void LoadColumnsNamed(DBColumnInfoColl columns, string sourceMaskName, string destMaskName)
        {
            DBColumnInfoColl missing = new DBColumnInfoColl();
            // Columns the table already has are matched by name ignoring case and skipped; their
            // types are not compared.
            foreach (DBColumnInfo column in columns)
            {
                if (FindColumn(this.TableColumns, column.ColumnName) == null) missing.Add(column);
            }
            // One ALTER a column: MySQL takes no comma list after a single ADD.
            foreach (DBColumnInfo column in missing)
            {
                DBColumnInfoColl one = new DBColumnInfoColl();
                one.Add(column);
                this._connector.ExecuteNonQuery(GetAddColumnsSql(one, true));
                // Each column is recorded after its own ALTER succeeds, so a failure partway keeps
                // the ones already added in TableColumns.
                this.TableColumns.Add(column);
            }
        }

        /// <summary>True when the source-id column exists.</summary>
        public bool TryApply(bool isTarget, string columnName, long uniqueValue)
        {
            this.sourceIdColumn = columnName;
            // Without the column nothing is filtered, and the caller gets false.
            if (FindColumn(this.TableColumns, columnName) == null) return false;
            RestrictToSource(isTarget, columnName, uniqueValue);
            return true;
        }

        /// <summary>Adds the source-id column.</summary>
        public void ApplyChange(bool isTarget, string columnName, long uniqueValue)
        {
            DBColumnInfo info = new DBColumnInfo();
            info.ColumnName = columnName;
            info.ColumnType = DEFAULT_SOURCE_MUSID_FIELD_TYPE;
            info.ColumnMaxLen = DEFAULT_SOURCE_MUSID_FIELD_TYPE_SIZE;
            info.ColumnNullable = true;
            this._connector.ExecuteCommandNonQuery(AddColumnCommand(info, false));
            this.TableColumns.Add(info);
            this.sourceIdColumn = columnName;
            RestrictToSource(isTarget, columnName, uniqueValue);
        }

        /// <summary>On the target, every statement sees only the rows this source wrote.</summary>
        private void RestrictToSource(bool isTarget, string columnName, long uniqueValue)
        {
            // Only the target is filtered, and only on the first call.
            if (!isTarget || this.restrictedToSource) return;
            // The dialect builds the condition from the escaped column name and this source's
            // value, and it is ANDed after the item and exchange filters.
            AddCondition(GetEqualityCondition(this._connector.EscapeName(columnName), uniqueValue));
            this.restrictedToSource = true;
        }

        /// <summary>Checks the item's WHERE condition by running it without fetching rows.</summary>
        public void Cancel()
        {
            this._connector.QueryTable(GetEmptySelectSql());
        }

        /// <summary>Reloads the target structure after the changes made to it.</summary>
        public void SetNamedOption(string connAddress, bool cacheStruct, string insertColumnList)
        {
            DBColumnInfoColl columns = ReadColumns();
            // A null or empty read keeps the previous column list.
            if (columns != null && columns.Count > 0) this.TableColumns = columns;
        }

        #endregion

        #region ranges

        private long ToLong(object value)
        {
            // A missing value counts as 0, a DateTime goes through the dialect's conversion, and
            // anything else is converted with the invariant culture, such as a decimal 42 becoming
            // 42.
            if (value == null || value is DBNull) return 0;
            if (value is DateTime) return Cmd_FormatDateTimeToInt64((DateTime)value);
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        private DataRow QueryRow(string sql)
        {
            DataTable result = this._connector.QueryTable(sql);
            // The aggregate SQL must return at least one row; an empty result makes Rows[0] throw.
            return result.Rows[0];
        }

        /// <summary>Samples MIN (Int64_1), MAX (Int64_0) and COUNT (Int64_2) of the mask: over the whole table, or within [from,to].</summary>
        public void CommitRange(long? fromValue = null, long? toValue = null)
        {
            // If either bound is null, the whole table is sampled; otherwise only
            // [fromValue,toValue] is.
            DataRow row = QueryRow(fromValue == null || toValue == null ? GetMinMaxSql() : GetMinMaxCountSql(fromValue.Value, toValue.Value));
            this.options.Int64_1 = ToLong(row["a"]);
            this.options.Int64_0 = ToLong(row["b"]);
            this.options.Int64_2 = ToLong(row["c"]);
        }

        /// <summary>
        /// The source's next window (forward): it ends at the largest of the first batchSize mask
        /// values from fromValue on. The target's window is [fromValue,toValue]. Gives MIN, MAX and
        /// COUNT of the window; an empty window gives zeros.
        /// </summary>
        public void ComputeRange(bool forward, long fromValue, long toValue, int batchSize, out long start, out long end, out long count)
        {
            if (forward)
            {
                // The upper limit is the MAX stored by CommitRange, so CommitRange must run before
                // a forward ComputeRange.
                DataRow top = QueryRow(GetTopNMaxSql(fromValue, batchSize, this.options.Int64_0));
                // When no mask value follows fromValue, the window is empty and all three outputs
                // are zero.
                if (ToLong(top["c"]) == 0)
                {
                    start = end = count = 0;
                    return;
                }
                // For example, if the first three values after 100 are 101, 105 and 110 with
                // batchSize 3, m2 is 110, and the second query measures [100,110].
                toValue = ToLong(top["m2"]);
            }
            DataRow row = QueryRow(GetMinMaxCountSql(fromValue, toValue));
            start = ToLong(row["a"]);
            end = ToLong(row["b"]);
            count = ToLong(row["c"]);
        }

        /// <summary>Deletes the target rows outside [min,max] and those without mask.</summary>
        public long CountRows(long minValue, long maxValue, bool isMultiSource, bool allowDelete)
        {
            // Deletes nothing and reports 0 when deletion is not allowed.
            if (!allowDelete) return 0;
            long deleted = this._connector.ExecuteNonQuery(GetDeleteRangeSql(minValue, maxValue, false));
            // The result adds the affected-row counts the connector reports for both statements.
            return deleted + this._connector.ExecuteNonQuery(GetDeleteNullSql());
        }

        /// <summary>Reads the ordered mask values of [from,to].</summary>
        public bool TryReadRow(ref object row, long fromValue, long toValue, bool isSource)
        {
            // The buffer passed by ref is reused across calls; on the first call, or when it has
            // another type, a new one is created and handed back.
            RowSetB set = row as RowSetB;
            if (set == null)
            {
                set = new RowSetB();
                row = set;
            }
            set.Values.Clear();
            foreach (DataRow dataRow in this._connector.QueryTable(GetSelectOrderedSql(fromValue, toValue, null, isSource)).Rows)
            {
                // Only column 0, the mask, is read.
                set.Values.Add(ToLong(dataRow[0]));
            }
            return set.Values.Count > 0;
        }

        /// <summary>Reads the mask and key values of [from,to].</summary>
        public bool TryReadNamedRow(ref object row, string keyColumns, long fromValue, long toValue, bool isSource)
        {
            RowSetA set = row as RowSetA;
            if (set == null)
            {
                set = new RowSetA();
                row = set;
            }
            set.Entries.Clear();
            foreach (DataRow dataRow in this._connector.QueryTable(GetSelectOrderedSql(fromValue, toValue, keyColumns, isSource)).Rows)
            {
                RowSetA.Entry entry = new RowSetA.Entry();
                entry.Mask = ToLong(dataRow[0]);
                // Every column after the mask is a key value, in the order the dialect selected
                // them.
                entry.Keys = new object[dataRow.ItemArray.Length - 1];
                Array.Copy(dataRow.ItemArray, 1, entry.Keys, 0, entry.Keys.Length);
                string[] texts = new string[entry.Keys.Length];
                for (int i = 0; i < texts.Length; i++)
                {
                    byte[] bytes = entry.Keys[i] as byte[];
                    // byte[] keys become hex text via BitConverter, such as {0x0A,0xFF} giving
                    // "0A-FF"; the other keys are formatted with the invariant culture.
                    texts[i] = bytes != null ? BitConverter.ToString(bytes) : Convert.ToString(entry.Keys[i], CultureInfo.InvariantCulture);
                }
                // The texts are joined with U+0001 into one KeyText string per entry.
                entry.KeyText = string.Join("\u0001", texts);
                set.Entries.Add(entry);
            }
            // Sorted with the same comparer that ApplyMappingSet merges with, so both sides are
            // walked in one order.
            set.Entries.Sort(RowSetA.Compare);
            return set.Entries.Count > 0;
        }

        /// <summary>
        /// Walks both ordered lists: values only in the source go to copySet, values only in the
        /// target to deleteSet; a value on both sides closes the open ranges of both sets.
        /// </summary>
        public void ApplyMapping(RowSetB sourceRows, RowSetB targetRows, FilterSet copySet, FilterSet deleteSet)
        {
            // A null row set counts as empty, so a missing side turns every value of the other
            // side into a copy or a delete.
            List<long> s = sourceRows == null ? new List<long>() : sourceRows.Values;
            List<long> d = targetRows == null ? new List<long>() : targetRows.Values;
            int i = 0, j = 0;
            // Both lists must be ascending. Tracing s=[1,3,4] and d=[2,3]: 1 goes to copySet, 2 to
            // deleteSet, 3 matches and closes both, 4 goes to copySet; the calls after the loop
            // close what is still open.
            while (i < s.Count || j < d.Count)
            {
                if (j >= d.Count || (i < s.Count && s[i] < d[j]))
                {
                    copySet.method_1(s[i++], null);
                }
                else if (i >= s.Count || s[i] > d[j])
                {
                    deleteSet.method_1(d[j++], null);
                }
                else
                {
                    copySet.method_2();
                    deleteSet.method_2();
                    i++;
                    j++;
                }
            }
            copySet.method_2();
            deleteSet.method_2();
        }

        /// <summary>As ApplyMapping, on (mask, key) pairs; the ranges carry the key tuples.</summary>
        public void ApplyMappingSet(RowSetA sourceRows, RowSetA targetRows, FilterSet copySet, FilterSet deleteSet)
        {
            List<RowSetA.Entry> s = sourceRows == null ? new List<RowSetA.Entry>() : sourceRows.Entries;
            List<RowSetA.Entry> d = targetRows == null ? new List<RowSetA.Entry>() : targetRows.Entries;
            int i = 0, j = 0;
            while (i < s.Count || j < d.Count)
            {
                // Once one list is used up, the other side's remaining entries decide alone: 1
                // sends target entries to deleteSet, -1 sends source entries to copySet.
                int order = i >= s.Count ? 1 : j >= d.Count ? -1 : RowSetA.Compare(s[i], d[j]);
                if (order < 0)
                {
                    copySet.method_1(s[i].Mask, s[i].Keys);
                    i++;
                }
                else if (order > 0)
                {
                    deleteSet.method_1(d[j].Mask, d[j].Keys);
                    j++;
                }
                else
                {
                    copySet.method_2();
                    deleteSet.method_2();
                    i++;
                    j++;
                }
            }
            copySet.method_2();
            deleteSet.method_2();
        }

        #endregion

        #region data

        public object GetSnapshot()
        {
            // Returned as object; the delete methods cast it back, and a value that is not a
            // DbTransaction becomes null there.
            return this._connector.BeginTransaction();
        }

        /// <summary>Deletes the target rows of one range (incremental mode).</summary>
        public long CountKeyRows(FilterSet.RangeFilter range, object transaction)
        {
            // A range with no MUSID_COER is deleted by its FIRST_TIME/LAST_TIME bounds inclusive;
            // otherwise the dialect builds the statement from the range itself.
            string sql = range.MUSID_COER == null ? GetDeleteRangeSql(range.FIRST_TIME, range.LAST_TIME, true) : GetDeleteRangeInSql(range);
            return this._connector.ExecuteNonQuery(sql, transaction as DbTransaction);
        }

        private void SetKeyValues(QueryCommand command, object[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                // Parameters are filled by position, and a null key becomes DBNull.Value.
                command.DbCommand_0.Parameters[i].Value = keys[i] ?? DBNull.Value;
            }
        }

        /// <summary>Deletes the target rows of one range by key (merge mode).</summary>
        public long CountFilteredRows(FilterSet.RangeFilter range, string[] keyColumns, QueryCommand deleteCommand, object transaction)
        {
            long deleted = 0;
            deleteCommand.method_7(transaction as DbTransaction);
            foreach (object[] keys in range.Keys)
            {
                // The check comes before each key, so a cancel leaves the earlier keys already
                // deleted.
                this._cancel.Token.ThrowIfCancellationRequested();
                SetKeyValues(deleteCommand, keys);
                // The total adds the count reported for each key's delete.
                deleted += this._connector.ExecuteCommandNonQuery(deleteCommand);
            }
            return deleted;
        }

        /// <summary>Reads the source rows of one range (incremental mode).</summary>
        public object GetColumnValue(string columns, FilterSet.RangeFilter range)
        {
            string sql = range.MUSID_COER == null ? GetSelectRangeSql(columns, range.FIRST_TIME, range.LAST_TIME) : GetSelectRangeInSql(columns, range);
            return this._connector.QueryTable(sql);
        }

        /// <summary>Reads the source rows of one range by key (merge mode).</summary>
        public object GetColumnValueFilter(string columns, FilterSet.RangeFilter range, string[] keyColumns, QueryCommand selectCommand)
        {
            DataTable result = new DataTable();
            DbDataAdapter adapter = this._connector.CreateDataAdapter();
            adapter.SelectCommand = selectCommand.DbCommand_0;
            foreach (object[] keys in range.Keys)
            {
                this._cancel.Token.ThrowIfCancellationRequested();
                SetKeyValues(selectCommand, keys);
                // Each Fill appends to the same table, so the rows of all keys accumulate in one
                // result.
                adapter.Fill(result);
            }
            return result;
        }

        public object GetTableValues(string columns, string[] keyColumns)
        {
            return CreateSelectCommand(columns, keyColumns);
        }

        public object GetAllValues(string[] keyColumns)
        {
            return CreateDeleteCommand(keyColumns);
        }

        /// <summary>The adapter that inserts the rows into the target: one parameter per column.</summary>
        public object GetTableValue(string columnList, string[] columns)
        {
            DbDataAdapter adapter = this._connector.CreateDataAdapter();
            // One statement per row, so that a row the target rejects fails alone (MySqlConnector's
            // adapter would otherwise send all rows as one batch).
            adapter.UpdateBatchSize = 1;
            // WHERE 1=0 fetches no rows; the adapter only needs the column layout.
            adapter.SelectCommand = this._connector.CreateCommand(string.Format("SELECT {0} FROM {1} WHERE 1=0", columnList, this.mstr_TableFullName), false).DbCommand_0;
            string[] names = new string[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                // The parameters are named @PI_0, @PI_1 and so on, one per column.
                names[i] = "@PI_" + i;
            }
            DbCommand insert = this._connector.CreateCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", this.mstr_TableFullName, columnList, string.Join(",", names)), false).DbCommand_0;
            for (int i = 0; i < columns.Length; i++)
            {
                DbParameter parameter = insert.CreateParameter();
                parameter.ParameterName = names[i];
                // SourceColumn ties each parameter to the DataRow column with the same position in
                // columns.
                parameter.SourceColumn = columns[i];
                insert.Parameters.Add(parameter);
            }
            // The inserted row is not read back into the DataRow.
            insert.UpdatedRowSource = UpdateRowSource.None;
            adapter.InsertCommand = insert;
            return adapter;
        }

        public object GetValue(uint value)
        {
            return BoxUInt32(value);
        }

        /// <summary>Switches identity insert on for the transfer; the cursor switches it off.</summary>
        public void SetOptions(RowCursor cursor)
        {
            string on = IdentityInsertStatement(true);
            // Dialects without identity insert return null and nothing is sent.
            if (on == null) return;
            // Run before every write: a reconnected session has lost the setting.
            this._connector.ExecuteNonQuery(on);
            // The off statement is registered once per table name, however often this runs.
            if (!cursor.IsActive(this.mstr_TableFullName))
                cursor.Register(this.mstr_TableFullName, IdentityInsertStatement(false));
        }

        /// <summary>True (and counted) for a date the other database can not hold.</summary>
        public bool IsValueEqual(object value)
        {
            if (value is DateTime)
            {
                // The lower limit depends on the peer: a SQL Server peer takes nothing before
                // 1753-01-01, any other before 1000-01-01, so 1700-05-01 is counted and rejected
                // for SQL Server only.
                DateTime min = this.PeerTable.SourceVersion == DBVersion.SQLServer ? new DateTime(1753, 1, 1) : new DateTime(1000, 1, 1);
                if ((DateTime)value < min)
                {
                    this.priority++;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Connects again after a lost connection and prepares the session as Start does.</summary>
        public void Finish()
        {
            // The session is prepared again after reconnecting, because a new session lacks the
            // fast-set and time-zone settings.
            this._connector.Connect();
            InitSession();
        }

        public string FormatKey(long value)
        {
            // Both Format methods hand the value to the dialect's literal formatting without
            // further checks.
            return FormatTimestampFromInt64(value);
        }

        public string FormatKeyValue(long value)
        {
            return FormatIntegerValue(value);
        }

        /// <summary>
        /// These interface members map straight to the dialect's HasLargeColumns and
        /// EstimateRowSize.
        /// </summary>
        bool ISyncTable.IsComplete()
        {
            return HasLargeColumns();
        }

        float ISyncTable.GetProgress()
        {
            return EstimateRowSize();
        }

        #endregion
    }
}
