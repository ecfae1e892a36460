/*
 * Internal contract for one table's sync job. It exposes priority, the source and target versions,
 * keys, modes and names, along with the columns, filter and options. Synchronize runs the job
 * against a peer table. Rows are read and counted over long key ranges, and ComputeRange derives a
 * start, end and count from a range and a batch size. Progress, elapsed time, pause state and
 * completion can be queried while it runs.
 */
using App.DataAccess;
using System;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using ns49;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;
using App.SyncOptions;
using App.Modes;
using ns48;

namespace App.SyncServices
{
	internal interface ISyncTable
	{
		int Priority { get; }

        IDatabaseConnector Connector { get; }

        bool IsEnabled { get; }

        string Label { get; }

        DBVersion SourceVersion { get; }

        DBVersion TargetVersion { get; }

        object SourceKey { get; }

        object TargetKey { get; }

        DBColumnInfoColl Columns { get; }

        string SourceName { get; }

        string TargetName { get; }

        string Filter { get; }

        Type ValueType { get; }

        SyncMode SourceMode { get; }

        SyncMode TargetMode { get; }

        SyncSettings Options { get; }

        /// <summary>
        /// Timeout and IsPaused are the only settable properties; every other property is
        /// read-only.
        /// </summary>
        TimeSpan Timeout { get; set; }

        string Key { get; }

        bool IsPaused { get; set; }

        /// <summary>
        /// The peer is another ISyncTable, and the direction, each side's database and schema, a
        /// filter and a batch size control the run.
        /// </summary>
        void Synchronize(ISyncTable target, SyncDirection direction, bool createMissing, string sourceDatabase, string sourceSchema, string targetDatabase, string targetSchema, string filter, int batchSize);

        void Start();

        TimeSpan GetElapsed();

        void SetElapsed(TimeSpan elapsed);

        void SetFlags(string name, bool first, bool second);

        object GetValue(uint index);

        bool IsValueEqual(object value);

        string[] GetKeys();

        void SetOptions(RowCursor cursor);

        bool TryReadFlag(string name, bool defaultValue, out bool value);

        /// <summary>
        /// TryApply reports success as a bool, while ApplyChange takes the same arguments and
        /// returns nothing.
        /// </summary>
        bool TryApply(bool insert, string key, long rowId);

        void ApplyChange(bool insert, string key, long rowId);

        bool IsBusy();

        /// <summary>
        /// Both bounds are nullable and default to null.
        /// </summary>
        void CommitRange(long? fromValue = default(long?), long? toValue = default(long?));

        void Cancel();

        void SetOption(string name, bool value);

        void SetNamedOption(string name, bool value, string text);

        object GetTableValue(string tableName, string[] columns);

        object GetTableValues(string tableName, string[] columns);

        object GetAllValues(string[] columns);

        /// <summary>
        /// row is passed by ref, so a read can replace the caller's object.
        /// </summary>
        bool TryReadRow(ref object row, long fromValue, long toValue, bool forward);

        bool TryReadNamedRow(ref object row, string name, long fromValue, long toValue, bool forward);

        /// <summary>
        /// Results come back only through the three out parameters.
        /// </summary>
        void ComputeRange(bool forward, long fromValue, long toValue, int batchSize, out long start, out long end, out long count);

        void SetSource(string source);

        object GetSnapshot();

        string FormatKey(long value);

        string FormatKeyValue(long value);

        void SetTableFlag(string tableName, bool value);

        void LoadColumns(DBColumnInfoColl columns, string tableName, bool includeKeys, string filter, bool refresh);

        void LoadColumnsNamed(DBColumnInfoColl columns, string tableName, string name);

        bool IsComplete();

        float GetProgress();

        DBColumnInfoColl MapColumns(DBColumnInfoColl columns, DBVersion sourceVersion, object sourceKey, DBVersion targetVersion, object targetKey);

        /// <summary>
        /// Two forms by row-set type, each taking source and target filter sets.
        /// </summary>
        void ApplyMapping(RowSetB sourceRows, RowSetB targetRows, FilterSet sourceFilters, FilterSet targetFilters);

        void ApplyMappingSet(RowSetA sourceRows, RowSetA targetRows, FilterSet sourceFilters, FilterSet targetFilters);

        object GetColumnValue(string columnName, FilterSet.RangeFilter range);

        object GetColumnValueFilter(string columnName, FilterSet.RangeFilter range, string[] columns, QueryCommand command);

        long CountRows(long fromValue, long toValue, bool includeFrom, bool includeTo);

        long CountKeyRows(FilterSet.RangeFilter range, object key);

        long CountFilteredRows(FilterSet.RangeFilter range, string[] columns, QueryCommand command, object key);

        void Finish();
    }
}
