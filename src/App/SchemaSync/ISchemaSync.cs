/*
 * Contract for comparing, merging and copying table structure and data between two sides; the
 * compare, merge and copy steps report through a MessageHandler log. Data is read by long key
 * ranges, optionally paged.
 */
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;
using System.Collections.Generic;
using System.Data;

namespace App.SchemaSync
{
    public interface ISchemaSync
    {
        bool CanCompare(MessageHandler log);
        /// <summary>
        /// The target is another ISchemaSync, so a copy runs between two instances of this
        /// contract, with separate database, schema, table and filter names for each side.
        /// </summary>
        void CopyTable(ISchemaSync target, string sourceDatabase, string sourceSchema, string sourceTable, string sourceFilter, string targetDatabase, string targetSchema, string targetTable, string targetFilter, MessageHandler log);
        /// <summary>
        /// script is passed by ref, so the method can return generated text in it alongside the
        /// bool result.
        /// </summary>
        bool CompareTables(string databaseName, string schemaName, string tableName, string newTableName, ref string script, DBColumnInfoColl columns, DBIndexInfoColl indexes, MessageHandler log);
        /// <summary>
        /// Of the column sets, only targetColumns is by ref, so only it can be replaced with a new
        /// collection.
        /// </summary>
        bool CompareSchemas(string databaseName, string schemaName, string tableName, string newTableName, ref string script, DBColumnInfoColl sourceColumns, DBIndexInfoColl sourceIndexes, ref DBColumnInfoColl targetColumns, DBIndexInfoColl targetIndexes, MessageHandler log);
        DBColumnInfoColl MergeColumns(DBColumnInfoColl columns, DBVersion version, object key, MessageHandler log);
        void SetSequence(string schemaName, string tableName, long startValue, long increment, bool reset);
        /// <summary>
        /// Both bounds are nullable and default to null.
        /// </summary>
        List<object> ReadRange(string databaseName, string schemaName, string tableName, long? fromValue = default(long?), long? toValue = default(long?));
        DataTable ReadTableData(string databaseName, string schemaName, string tableName, long fromValue, long toValue);
        /// <summary>
        /// Adds offset and count to the ReadTableData bounds for paged reads.
        /// </summary>
        DataTable ReadTablePage(string databaseName, string schemaName, string tableName, long fromValue, long toValue, long offset, long count);
        string BuildColumnList(DBColumnInfoColl columns);
    }
}
