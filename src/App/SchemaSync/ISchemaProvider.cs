/*
 * Schema-reading contract tied to one connector. It lists databases, tables and views, and for
 * each table its columns, indexes, foreign keys and index columns, resolving column type names
 * from column info.
 */
using App.DataAccess;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace App.SchemaSync
{
    public interface ISchemaProvider
    {
        IDatabaseConnector Connector { get; }

        DBDatabaseInfoColl GetDatabases();

        /// <summary>
        /// Database and schema default to null, and system objects are included unless
        /// includeSystem is false.
        /// </summary>
        DBTableInfoColl GetTables(string databaseName = null, string schemaName = null, bool includeSystem = true);

        DBTableInfoColl GetViews(string databaseName = null, string schemaName = null, bool includeSystem = true);

        DBColumnInfoColl GetColumns(string databaseName, string schemaName, string tableName, bool includeDefaults, bool includeComments, bool includeIdentity);

        /// <summary>
        /// includePrimary defaults to true, so the primary key index is listed unless it is
        /// excluded.
        /// </summary>
        DBIndexInfoColl GetIndexes(string databaseName, string schemaName, string tableName, bool includePrimary = true);

        DBForeignKeyInfoColl GetForeignKeys(string databaseName, string schemaName, string tableName);

        DBIndexColumnInfoColl GetIndexColumns(string databaseName, string schemaName, string tableName, string indexName);

        string GetColumnTypeName(DBColumnInfo column);
    }
}
