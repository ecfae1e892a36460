/*
 * Builds SQL Server catalog queries for the shared schema reader and runs each one inside the
 * requested database. Query switches the connection when the catalog differs from the current one,
 * and switches back in a finally block, so the connection returns even if the query throws.
 * Because of that, the SQL never filters on @p0. A null @p1 means every schema. Rows carry the
 * real schema, so one table name in two schemas gives two sets of rows.
 */
using System;
using System.Data;
using App.DataAccess;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace ns27
{
    /// <summary>
    /// SQL Server schema reads from INFORMATION_SCHEMA (descriptions and indexes from sys.*,
    /// 2005 and later). A catalog other than the connected one is read by switching the
    /// connection to it and back, as COLUMNPROPERTY and IDENT_SEED work in the current database.
    /// </summary>
    internal class SqlServerSchemaProvider : SchemaProviderBase
    {
        private const string FullName = "QUOTENAME(c.TABLE_SCHEMA)+'.'+QUOTENAME(c.TABLE_NAME)";

        public SqlServerSchemaProvider(IDatabaseConnector connector)
            : base(connector)
        {
        }

        protected override DataTable Query(string catalog, string sql, string schema, string table)
        {
            // Read before any switch, so the restore goes back to the caller's database.
            string current = Connector.DatabaseName;
            // A null, empty or current name runs in place, ignoring case, so "Sales" while
            // connected to "sales" causes no switch.
            bool other = !string.IsNullOrEmpty(catalog) && !string.Equals(catalog, current, StringComparison.OrdinalIgnoreCase);
            if (other) Connector.SelectDatabase(catalog);
            try
            {
                return base.Query(catalog, sql, schema, table);
            }
            finally
            {
                if (other) Connector.SelectDatabase(current);
            }
        }

        protected override string DatabasesSql
        {
            // Uses the full master.dbo path, so it works from any current database.
            get { return "SELECT name FROM master.dbo.sysdatabases ORDER BY name"; }
        }

        protected override string TablesSql(bool views, bool excludeSystem)
        {
            // TABLE_CATALOG is the database in use, which is the one Query switched to. Excluding
            // system objects drops two named tables and the sys and INFORMATION_SCHEMA schemas.
            return "SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE="
                + (views ? "'VIEW'" : "'BASE TABLE'") + " AND (@p1 IS NULL OR TABLE_SCHEMA=@p1)"
                + (excludeSystem ? " AND TABLE_NAME NOT IN ('dtproperties','sysdiagrams') AND TABLE_SCHEMA NOT IN ('sys','INFORMATION_SCHEMA')" : null)
                + " ORDER BY TABLE_SCHEMA, TABLE_NAME";
        }

        protected override string ColumnsSql
        {
            get
            {
                // COLUMN_TYPE repeats DATA_TYPE, so ColumnTypeDisplay has no length, e.g.
                // "nvarchar". IS_PK is 1 when the column belongs to a PRIMARY KEY constraint of
                // its table. DESCRIPTION is the column's MS_Description property cast to
                // nvarchar(4000). COLUMNPROPERTY and IDENT_SEED look in the current database.
                return "SELECT c.COLUMN_NAME, c.DATA_TYPE, c.DATA_TYPE AS COLUMN_TYPE, c.CHARACTER_MAXIMUM_LENGTH, c.NUMERIC_PRECISION, c.NUMERIC_SCALE,"
                    + " c.IS_NULLABLE, c.COLUMN_DEFAULT, CASE WHEN EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc"
                    + " JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_NAME=tc.CONSTRAINT_NAME AND k.TABLE_SCHEMA=tc.TABLE_SCHEMA"
                    + " WHERE tc.CONSTRAINT_TYPE='PRIMARY KEY' AND k.TABLE_SCHEMA=c.TABLE_SCHEMA AND k.TABLE_NAME=c.TABLE_NAME AND k.COLUMN_NAME=c.COLUMN_NAME)"
                    + " THEN 1 ELSE 0 END AS IS_PK, COLUMNPROPERTY(OBJECT_ID(" + FullName + "), c.COLUMN_NAME, 'IsIdentity') AS IS_IDENTITY,"
                    + " IDENT_SEED(" + FullName + ") AS SEED, IDENT_INCR(" + FullName + ") AS INCR, NULL AS EXTRA,"
                    + " (SELECT CAST(ep.value AS nvarchar(4000)) FROM sys.extended_properties ep WHERE ep.class=1 AND ep.name='MS_Description'"
                    + " AND ep.major_id=OBJECT_ID(" + FullName + ") AND ep.minor_id=COLUMNPROPERTY(OBJECT_ID(" + FullName + "), c.COLUMN_NAME, 'ColumnId')) AS DESCRIPTION,"
                    + " c.TABLE_CATALOG, c.TABLE_SCHEMA FROM INFORMATION_SCHEMA.COLUMNS c"
                    + " WHERE (@p1 IS NULL OR c.TABLE_SCHEMA=@p1) AND c.TABLE_NAME=@p2 ORDER BY c.TABLE_SCHEMA, c.ORDINAL_POSITION";
            }
        }

        protected override string IndexesSql
        {
            get
            {
                // key_ordinal > 0 leaves out included columns, which have no key position. Heaps
                // have no index columns and drop out of the join. TABLE_CATALOG is DB_NAME(), the
                // database in use.
                return "SELECT i.name AS INDEX_NAME, i.is_unique AS IS_UNIQUE, i.is_primary_key AS IS_PRIMARY, c.name AS COLUMN_NAME,"
                    + " ic.key_ordinal AS ORDINAL, ic.is_descending_key AS IS_DESC, DB_NAME() AS TABLE_CATALOG, SCHEMA_NAME(o.schema_id) AS TABLE_SCHEMA"
                    + " FROM sys.indexes i JOIN sys.objects o ON o.object_id=i.object_id"
                    + " JOIN sys.index_columns ic ON ic.object_id=i.object_id AND ic.index_id=i.index_id"
                    + " JOIN sys.columns c ON c.object_id=ic.object_id AND c.column_id=ic.column_id"
                    + " WHERE o.name=@p2 AND (@p1 IS NULL OR SCHEMA_NAME(o.schema_id)=@p1) AND ic.key_ordinal>0"
                    + " ORDER BY SCHEMA_NAME(o.schema_id), i.name, ic.key_ordinal";
            }
        }

        protected override string ForeignKeysSql
        {
            get
            {
                // Pairs each referencing column with the referenced key column at the same
                // ORDINAL_POSITION. For example, a key (a, b) pointing at (x, y) gives the rows
                // a→x and b→y.
                return "SELECT k.CONSTRAINT_NAME, k.COLUMN_NAME, r.TABLE_CATALOG AS REF_CATALOG, r.TABLE_SCHEMA AS REF_SCHEMA,"
                    + " r.TABLE_NAME AS REF_TABLE, r.COLUMN_NAME AS REF_COLUMN, k.TABLE_CATALOG, k.TABLE_SCHEMA"
                    + " FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc"
                    + " JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_SCHEMA=rc.CONSTRAINT_SCHEMA AND k.CONSTRAINT_NAME=rc.CONSTRAINT_NAME"
                    + " JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE r ON r.CONSTRAINT_SCHEMA=rc.UNIQUE_CONSTRAINT_SCHEMA"
                    + " AND r.CONSTRAINT_NAME=rc.UNIQUE_CONSTRAINT_NAME AND r.ORDINAL_POSITION=k.ORDINAL_POSITION"
                    + " WHERE k.TABLE_NAME=@p2 AND (@p1 IS NULL OR k.TABLE_SCHEMA=@p1) ORDER BY k.CONSTRAINT_NAME, k.ORDINAL_POSITION";
            }
        }
    }
}
