/*
 * Maps a column's type between SQL Server and MySQL in either direction. Find picks a target spec
 * using size rules and three lookup tables, and Apply writes that spec back into the DBColumnInfo.
 * Find can also change the column's IsSigined flag as a side effect. The lookups are
 * case-sensitive, so type names must be lower case to match.
 */
using System.Collections.Generic;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace App.SyncServices
{
    /// <summary>
    /// The generic column type map between SQL Server and MySQL used by DatabaseDialect.MapColumns.
    /// A target spec is a type name, optionally with "(len)", "(max)" or "(precision,scale)".
    /// </summary>
    internal static class ColumnTypeMap
    {
        /// <summary>
        /// Specs without parentheses keep the source column's length, precision and scale when
        /// applied, e.g. nvarchar(50) becomes varchar with length 50.
        /// </summary>
        private static readonly Dictionary<string, string> sqlServerToMySql = new Dictionary<string, string>
        {
            { "bigint", "bigint" }, { "int", "int" }, { "smallint", "smallint" }, { "tinyint", "tinyint" },
            { "bit", "bit" }, { "decimal", "decimal" }, { "numeric", "decimal" },
            { "money", "decimal(19,4)" }, { "smallmoney", "decimal(10,4)" }, { "float", "double" }, { "real", "float" },
            { "datetime", "datetime" }, { "datetime2", "datetime" }, { "smalldatetime", "datetime" },
            { "date", "date" }, { "time", "time" }, { "datetimeoffset", "varchar(34)" },
            { "char", "char" }, { "nchar", "char" }, { "varchar", "varchar" }, { "nvarchar", "varchar" },
            { "text", "longtext" }, { "ntext", "longtext" }, { "xml", "longtext" }, { "sysname", "varchar(128)" },
            { "binary", "binary" }, { "varbinary", "varbinary" }, { "image", "longblob" },
            { "timestamp", "bigint" }, { "rowversion", "bigint" },
        };

        private static readonly Dictionary<string, string> mySqlToSqlServer = new Dictionary<string, string>
        {
            { "tinyint", "smallint" }, { "smallint", "smallint" }, { "mediumint", "int" }, { "int", "int" },
            { "integer", "int" }, { "bigint", "bigint" }, { "bit", "bit" }, { "decimal", "decimal" },
            { "float", "real" }, { "double", "float" }, { "datetime", "datetime" }, { "timestamp", "datetime" },
            { "date", "date" }, { "time", "time" }, { "year", "smallint" },
            { "char", "nchar" }, { "varchar", "nvarchar" }, { "tinytext", "nvarchar(255)" }, { "text", "nvarchar(max)" },
            { "mediumtext", "nvarchar(max)" }, { "longtext", "nvarchar(max)" }, { "json", "nvarchar(max)" },
            { "enum", "nvarchar(255)" }, { "set", "nvarchar(255)" },
            { "binary", "binary" }, { "varbinary", "varbinary" }, { "tinyblob", "varbinary(255)" },
            { "blob", "varbinary(max)" }, { "mediumblob", "varbinary(max)" }, { "longblob", "varbinary(max)" },
        };

        /// <summary>
        /// Unsigned MySQL integers go one size wider, since SQL Server's only unsigned integer is
        /// tinyint; int unsigned becomes bigint, and bigint unsigned becomes decimal(20,0).
        /// </summary>
        private static readonly Dictionary<string, string> mySqlUnsignedToSqlServer = new Dictionary<string, string>
        {
            { "tinyint", "tinyint" }, { "smallint", "int" }, { "mediumint", "int" }, { "int", "bigint" },
            { "integer", "bigint" }, { "bigint", "decimal(20,0)" },
        };

        /// <summary>The target spec for the column, or null when the map has none.</summary>
        public static string Find(DBVersion from, DBVersion to, DBColumnInfo c, string type)
        {
            string spec;
            if (from == DBVersion.SQLServer && to == DBVersion.MySql)
            {
                // -1 marks a (max) column; text or binary wider than 4000 goes to MySQL's long
                // types.
                bool wide = c.ColumnMaxLen == -1 || c.ColumnMaxLen > 4000;
                if (wide && (type == "char" || type == "nchar" || type == "varchar" || type == "nvarchar")) return "longtext";
                if (wide && (type == "binary" || type == "varbinary")) return "longblob";
                // SQL Server tinyint holds 0 to 255, so the column is flagged unsigned for MySQL.
                if (type == "tinyint") c.IsSigined = DBColumnInfo.IS_UNSIGNED;
                return sqlServerToMySql.TryGetValue(type, out spec) ? spec : null;
            }
            if (from == DBVersion.MySql && to == DBVersion.SQLServer)
            {
                // This is checked first, and the flag is cleared because the wider type already
                // holds the unsigned range; a signed tinyint maps to smallint instead.
                if (c.IsSigined == DBColumnInfo.IS_UNSIGNED && mySqlUnsignedToSqlServer.TryGetValue(type, out spec))
                {
                    c.IsSigined = 0;
                    return spec;
                }
                // Lengths beyond the 4000 limit of nvarchar and the 8000 limit of varbinary fall
                // back to the (max) forms.
                if ((type == "char" || type == "varchar") && c.ColumnMaxLen > 4000) return "nvarchar(max)";
                if ((type == "binary" || type == "varbinary") && c.ColumnMaxLen > 8000) return "varbinary(max)";
                return mySqlToSqlServer.TryGetValue(type, out spec) ? spec : null;
            }
            // Any other pair of systems, SQL Server to SQL Server included, has no map.
            return null;
        }

        /// <summary>Sets the column's type from a spec; a spec without arguments keeps the column's length, precision and scale, except for text and blob types.</summary>
        public static void Apply(DBColumnInfo c, string spec)
        {
            int open = spec.IndexOf('(');
            string name = open < 0 ? spec : spec.Substring(0, open);
            c.ColumnType = name;
            c.ColumnType_Converted = null;
            c.ColumnTypeDisplay = null;
            if (open < 0)
            {
                // Text and blob types carry no length, so e.g. longtext clears it; other bare
                // names keep their length, precision and scale.
                if (name.EndsWith("text") || name.EndsWith("blob")) c.ColumnMaxLen = null;
                return;
            }
            // Takes the text between the parentheses, relying on the spec ending with ')':
            // decimal(19,4) gives 19,4.
            string args = spec.Substring(open + 1, spec.Length - open - 2);
            // With arguments, all three size fields are reset before the matching one is set.
            c.ColumnMaxLen = null;
            c.ColumnPrecision = null;
            c.ColumnScale = null;
            if (args == "max")
            {
                // -1 stands for max, the same marker Find tests.
                c.ColumnMaxLen = -1;
            }
            else if (args.IndexOf(',') >= 0)
            {
                // E.g. decimal(10,4) sets precision 10 and scale 4 and leaves the length null.
                string[] parts = args.Split(',');
                c.ColumnPrecision = int.Parse(parts[0]);
                c.ColumnScale = int.Parse(parts[1]);
            }
            else
            {
                // E.g. varchar(128) sets length 128.
                c.ColumnMaxLen = long.Parse(args);
            }
        }
    }
}
