/*
 * Builds MySQL information_schema queries for the shared schema reader and works out the sign of
 * numeric columns. Every query filters on IFNULL(@p0, DATABASE()), so a null catalog means the
 * connection's current database; @p1 is not used. Every row gets the database name as
 * TABLE_CATALOG and '' as TABLE_SCHEMA. Query is not overridden: the catalog is a parameter, so
 * the connection is never switched.
 */
using System;
using System.Data;
using App.DataAccess;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace ns27
{
    /// <summary>
    /// MySQL schema reads from information_schema. MySQL has no schema level: the database is
    /// the catalog and TableSchema stays empty.
    /// </summary>
    internal class MySqlSchemaProvider : SchemaProviderBase
    {
        /// <summary>
        /// This filter tests the same TABLE_SCHEMA as the catalog filter. Listing the tables of
        /// mysql or sys with excludeSystem true therefore gives an empty list.
        /// </summary>
        private const string SystemSchemas = " AND TABLE_SCHEMA NOT IN ('mysql','information_schema','performance_schema','sys')";

        public MySqlSchemaProvider(IDatabaseConnector connector)
            : base(connector)
        {
        }

        protected override string DatabasesSql
        {
            get { return "SELECT SCHEMA_NAME FROM information_schema.SCHEMATA ORDER BY SCHEMA_NAME"; }
        }

        /// <summary>
        /// views selects 'VIEW' and 'SYSTEM VIEW'. Tables select 'BASE TABLE' and 'SYSTEM
        /// VERSIONED', so system-versioned tables count as tables. When excludeSystem is false,
        /// adding null adds nothing to the string.
        /// </summary>
        protected override string TablesSql(bool views, bool excludeSystem)
        {
            return "SELECT TABLE_SCHEMA AS TABLE_CATALOG, '' AS TABLE_SCHEMA, TABLE_NAME FROM information_schema.TABLES"
                + " WHERE TABLE_SCHEMA=IFNULL(@p0, DATABASE()) AND TABLE_TYPE IN ("
                + (views ? "'VIEW','SYSTEM VIEW'" : "'BASE TABLE','SYSTEM VERSIONED'") + ")"
                + (excludeSystem ? SystemSchemas : null) + " ORDER BY TABLE_NAME";
        }

        protected override string ColumnsSql
        {
            get
            {
                // The join to TABLES gives the table's AUTO_INCREMENT value as SEED (1 if null)
                // and the session's @@auto_increment_increment as INCR. The comparisons IS_PK and
                // IS_IDENTITY come back as 0 or 1, which the base reads with Number() > 0.
                return "SELECT c.COLUMN_NAME, c.DATA_TYPE, c.COLUMN_TYPE, c.CHARACTER_MAXIMUM_LENGTH, c.NUMERIC_PRECISION, c.NUMERIC_SCALE,"
                    + " c.IS_NULLABLE, c.COLUMN_DEFAULT, c.COLUMN_KEY='PRI' AS IS_PK, c.EXTRA LIKE '%auto_increment%' AS IS_IDENTITY,"
                    + " IFNULL(t.AUTO_INCREMENT, 1) AS SEED, @@auto_increment_increment AS INCR, c.EXTRA, c.COLUMN_COMMENT AS DESCRIPTION,"
                    + " c.TABLE_SCHEMA AS TABLE_CATALOG, '' AS TABLE_SCHEMA"
                    + " FROM information_schema.COLUMNS c JOIN information_schema.TABLES t ON t.TABLE_SCHEMA=c.TABLE_SCHEMA AND t.TABLE_NAME=c.TABLE_NAME"
                    + " WHERE c.TABLE_SCHEMA=IFNULL(@p0, DATABASE()) AND c.TABLE_NAME=@p2 ORDER BY c.ORDINAL_POSITION";
            }
        }

        protected override string IndexesSql
        {
            get
            {
                // The comparisons give 0/1 flags. Only COLLATION 'D' marks a descending column, so
                // 'A' or NULL reads as ascending.
                return "SELECT INDEX_NAME, NON_UNIQUE=0 AS IS_UNIQUE, INDEX_NAME='PRIMARY' AS IS_PRIMARY, COLUMN_NAME, SEQ_IN_INDEX AS ORDINAL,"
                    + " COLLATION='D' AS IS_DESC, TABLE_SCHEMA AS TABLE_CATALOG, '' AS TABLE_SCHEMA FROM information_schema.STATISTICS"
                    + " WHERE TABLE_SCHEMA=IFNULL(@p0, DATABASE()) AND TABLE_NAME=@p2 ORDER BY INDEX_NAME, SEQ_IN_INDEX";
            }
        }

        protected override string ForeignKeysSql
        {
            get
            {
                // Only KEY_COLUMN_USAGE rows with a referenced table are foreign key columns.
                // Ordering by ORDINAL_POSITION keeps the columns of a multi-column key in order.
                return "SELECT CONSTRAINT_NAME, COLUMN_NAME, REFERENCED_TABLE_SCHEMA AS REF_CATALOG, '' AS REF_SCHEMA,"
                    + " REFERENCED_TABLE_NAME AS REF_TABLE, REFERENCED_COLUMN_NAME AS REF_COLUMN, TABLE_SCHEMA AS TABLE_CATALOG, '' AS TABLE_SCHEMA"
                    + " FROM information_schema.KEY_COLUMN_USAGE WHERE TABLE_SCHEMA=IFNULL(@p0, DATABASE()) AND TABLE_NAME=@p2"
                    + " AND REFERENCED_TABLE_NAME IS NOT NULL ORDER BY CONSTRAINT_NAME, ORDINAL_POSITION";
            }
        }

        /// <summary>
        /// Numbers are signed unless their COLUMN_TYPE says unsigned.
        /// </summary>
        protected override void Complete(DBColumnInfo column, DataRow row)
        {
            // ColumnType is DATA_TYPE, already lowercased by the base, e.g. "int".
            // ColumnTypeDisplay is COLUMN_TYPE: "int(10) unsigned" gives IS_UNSIGNED and "int(11)"
            // gives IS_SIGNED. Other types keep whatever IsSigined already held.
            switch (column.ColumnType)
            {
                case "tinyint":
                case "smallint":
                case "mediumint":
                case "int":
                case "bigint":
                case "decimal":
                case "float":
                case "double":
                    column.IsSigined = column.ColumnTypeDisplay.IndexOf("unsigned", StringComparison.OrdinalIgnoreCase) >= 0 ? DBColumnInfo.IS_UNSIGNED : DBColumnInfo.IS_SIGNED;
                    break;
            }
        }
    }
}
