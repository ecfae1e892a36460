/*
 * Turns the rows of per-database schema queries into the shared schema entities. Subclasses supply
 * the SQL text and may override Query (SQL Server switches databases around it) and Complete. Each
 * public reader runs its SQL through Query and maps rows by the column names the abstract members
 * list. SetName then sets the catalog, schema and table on each item. Number reads every numeric
 * or flag cell, turning DBNull into null, and flags count as set when they are > 0.
 */
using System;
using System.Data;
using App.DataAccess;
using App.SchemaSync;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace ns27
{
    /// <summary>
    /// Reads catalogs, tables, views, columns, indexes and foreign keys with the SQL of each
    /// database. Every query takes @p0 = catalog (null: the current database), @p1 = schema
    /// (null: any), @p2 = table, and gives the columns the readers below name.
    /// </summary>
    internal abstract class SchemaProviderBase : ISchemaProvider
    {
        /// <summary>
        /// Runs every query. Subclasses reach it through Connector.
        /// </summary>
        private IDatabaseConnector connector;

        protected SchemaProviderBase(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        public IDatabaseConnector Connector
        {
            get { return this.connector; }
        }

        protected abstract string DatabasesSql { get; }

        /// <summary>
        /// TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME of the tables or the views.
        /// </summary>
        protected abstract string TablesSql(bool views, bool excludeSystem);

        /// <summary>
        /// COLUMN_NAME, DATA_TYPE, COLUMN_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION,
        /// NUMERIC_SCALE, IS_NULLABLE, COLUMN_DEFAULT, IS_PK, IS_IDENTITY, SEED, INCR, EXTRA,
        /// DESCRIPTION, TABLE_CATALOG, TABLE_SCHEMA.
        /// </summary>
        protected abstract string ColumnsSql { get; }

        /// <summary>
        /// INDEX_NAME, IS_UNIQUE, IS_PRIMARY, COLUMN_NAME, ORDINAL, IS_DESC, TABLE_CATALOG,
        /// TABLE_SCHEMA, ordered by index and position.
        /// </summary>
        protected abstract string IndexesSql { get; }

        /// <summary>
        /// CONSTRAINT_NAME, COLUMN_NAME, REF_CATALOG, REF_SCHEMA, REF_TABLE, REF_COLUMN,
        /// TABLE_CATALOG, TABLE_SCHEMA.
        /// </summary>
        protected abstract string ForeignKeysSql { get; }

        protected virtual DataTable Query(string catalog, string sql, string schema, string table)
        {
            return this.connector.ExecuteWithParams(sql, catalog, schema, table);
        }

        /// <summary>
        /// What only one database fills (e.g. the sign of MySQL numbers).
        /// </summary>
        protected virtual void Complete(DBColumnInfo column, DataRow row)
        {
        }

        public DBDatabaseInfoColl GetDatabases()
        {
            DBDatabaseInfoColl result = new DBDatabaseInfoColl();
            // Runs through QueryTable rather than Query, so no catalog is applied. Only the first
            // column is read, so each database's SQL may name it as it likes.
            foreach (DataRow row in this.connector.QueryTable(DatabasesSql).Rows)
            {
                result.Add(new DBDatabaseInfo { DatabaseName = row[0].ToString() });
            }
            return result;
        }

        /// <summary>
        /// excludeSystem true leaves out the system tables (the callers pass "filter system
        /// objects").
        /// </summary>
        public DBTableInfoColl GetTables(string databaseName = null, string schemaName = null, bool excludeSystem = true)
        {
            return ReadTables(databaseName, schemaName, excludeSystem, false);
        }

        public DBTableInfoColl GetViews(string databaseName = null, string schemaName = null, bool excludeSystem = true)
        {
            return ReadTables(databaseName, schemaName, excludeSystem, true);
        }

        private DBTableInfoColl ReadTables(string databaseName, string schemaName, bool excludeSystem, bool views)
        {
            DBTableInfoColl result = new DBTableInfoColl();
            foreach (DataRow row in Query(databaseName, TablesSql(views, excludeSystem), schemaName, null).Rows)
            {
                // TableType comes from the request, not the row, so a MySQL 'SYSTEM VIEW' row also
                // reads "VIEW".
                DBTableInfo table = new DBTableInfo { TableType = views ? "VIEW" : "TABLE" };
                // Here the table name comes from the row. The other readers set the name they were
                // asked for.
                SetName(table, row, (string)row["TABLE_NAME"]);
                result.Add(table);
            }
            return result;
        }

        /// <summary>
        /// Name, type, lengths, precision, scale, nullability, primary key and identity are
        /// always read; the default value and the description only when asked for.
        /// </summary>
        public DBColumnInfoColl GetColumns(string databaseName, string schemaName, string tableName, bool includeDefaults, bool includeComments, bool includeIdentity)
        {
            DBColumnInfoColl result = new DBColumnInfoColl();
            foreach (DataRow row in Query(databaseName, ColumnsSql, schemaName, tableName).Rows)
            {
                DBColumnInfo column = new DBColumnInfo();
                SetName(column, row, tableName);
                column.ColumnName = (string)row["COLUMN_NAME"];
                // Lowercased so the type checks below and in Complete match, e.g. "DECIMAL"
                // becomes "decimal".
                column.ColumnType = row["DATA_TYPE"].ToString().ToLowerInvariant();
                column.ColumnTypeDisplay = row["COLUMN_TYPE"].ToString();
                // Null for non-character types, whose cell is DBNull. SQL Server reports -1 for
                // max types.
                column.ColumnMaxLen = Number(row["CHARACTER_MAXIMUM_LENGTH"]);
                // Precision and scale are read only for exact decimal types. For int or float they
                // stay unset.
                if (column.ColumnType == "decimal" || column.ColumnType == "numeric")
                {
                    column.ColumnPrecision = (int?)Number(row["NUMERIC_PRECISION"]);
                    column.ColumnScale = (int?)Number(row["NUMERIC_SCALE"]);
                }
                // Only the exact string "YES" counts. "NO" or DBNull gives false.
                column.ColumnNullable = "YES".Equals(row["IS_NULLABLE"]);
                column.IsPrimaryKey = Number(row["IS_PK"]) > 0;
                if (Number(row["IS_IDENTITY"]) > 0)
                {
                    // SEED and INCR fall back to 1 when null, so a null seed gives SeedValue 1.
                    column.AutoIncrement = new DBColumnInfo_AutoIncrement { ColumnName = column.ColumnName, SeedValue = Number(row["SEED"]) ?? 1, IncrValue = Number(row["INCR"]) ?? 1 };
                }
                // The same EXTRA text goes into both properties. SQL Server's query returns NULL
                // here, so both become null.
                column.ExtraData = column.AppendData = row["EXTRA"] as string;
                if (includeDefaults) column.DefaultValue = row["COLUMN_DEFAULT"] as string;
                if (includeComments) column.Description = row["DESCRIPTION"] as string;
                // Called last, so a subclass sees the filled column. MySQL relies on ColumnType
                // and ColumnTypeDisplay set above.
                Complete(column, row);
                result.Add(column);
            }
            return result;
        }

        public DBIndexInfoColl GetIndexes(string databaseName, string schemaName, string tableName, bool includePrimary = true)
        {
            DBIndexInfoColl result = new DBIndexInfoColl();
            // Rows arrive ordered by index name and position. Consecutive rows with the same name
            // and schema belong to one index, and a change in either starts a new one.
            DBIndexInfo index = null;
            foreach (DataRow row in Query(databaseName, IndexesSql, schemaName, tableName).Rows)
            {
                // Primary-key rows are skipped before grouping, so the primary key never starts an
                // index.
                if (!includePrimary && Number(row["IS_PRIMARY"]) > 0) continue;
                if (index == null || index.IndexName != (string)row["INDEX_NAME"] || index.TableSchema != row["TABLE_SCHEMA"] as string)
                {
                    index = new DBIndexInfo { IndexName = (string)row["INDEX_NAME"], IsUnique = Number(row["IS_UNIQUE"]) > 0, IsPrimaryKey = Number(row["IS_PRIMARY"]) > 0 };
                    SetName(index, row, tableName);
                    result.Add(index);
                }
                // For an index on (a, b), the two rows give ColumnsColl [a with ordinal 1, b with
                // ordinal 2].
                index.ColumnsColl.Add(new DBIndexColumnInfo { ColumnName = (string)row["COLUMN_NAME"], Ordinal = (int)Number(row["ORDINAL"]), IsDescending = Number(row["IS_DESC"]) > 0 });
            }
            return result;
        }

        public DBForeignKeyInfoColl GetForeignKeys(string databaseName, string schemaName, string tableName)
        {
            DBForeignKeyInfoColl result = new DBForeignKeyInfoColl();
            foreach (DataRow row in Query(databaseName, ForeignKeysSql, schemaName, tableName).Rows)
            {
                DBForeignKeyInfo key = new DBForeignKeyInfo
                {
                    ConstraintName = (string)row["CONSTRAINT_NAME"],
                    ColumnName = (string)row["COLUMN_NAME"],
                    RefCatalog = row["REF_CATALOG"] as string,
                    RefSchema = row["REF_SCHEMA"] as string,
                    RefTable = (string)row["REF_TABLE"],
                    RefColumn = (string)row["REF_COLUMN"],
                };
                SetName(key, row, tableName);
                result.Add(key);
            }
            return result;
        }

        public DBIndexColumnInfoColl GetIndexColumns(string databaseName, string schemaName, string tableName, string indexName)
        {
            // Reads every index of the table, primary key included, and takes the first with
            // exactly this name. An unknown name gives a new empty collection rather than null.
            DBIndexInfo index = GetIndexes(databaseName, schemaName, tableName).Find(i => i.IndexName == indexName);
            return index == null ? new DBIndexColumnInfoColl() : index.ColumnsColl;
        }

        public string GetColumnTypeName(DBColumnInfo column)
        {
            // Prefers the full type text, e.g. MySQL's "varchar(50)", and falls back to the bare
            // type when it is null.
            return column.ColumnTypeDisplay ?? column.ColumnType;
        }

        private static void SetName(DBBaseInfo info, DataRow row, string tableName)
        {
            // The "as string" cast turns DBNull into null, while MySQL's '' schema stays an empty
            // string.
            info.TableCatalog = row["TABLE_CATALOG"] as string;
            info.TableSchema = row["TABLE_SCHEMA"] as string;
            info.TableName = tableName;
        }

        protected static long? Number(object value)
        {
            // Convert.ToInt64 takes the int, long, decimal or bool cells the databases return,
            // e.g. a bit value of true becomes 1.
            return value == null || value is DBNull ? (long?)null : Convert.ToInt64(value);
        }
    }
}
