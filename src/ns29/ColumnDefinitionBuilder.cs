using System;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace ns29
{
    /// <summary>
    /// One SQL Server column definition for CREATE TABLE / ALTER TABLE ADD, e.g.
    /// "[Name] nvarchar(50) NULL" or "[Id] int IDENTITY(1,1) NOT NULL".
    /// </summary>
    public static class ColumnDefinitionBuilder
    {
        /// <summary>
        /// followNullable false forces NOT NULL (key and mask columns).
        /// </summary>
        public static string smethod_0(DBColumnInfo column, bool followNullable)
        {
            string type = column.ColumnType_Converted ?? column.ColumnType;
            string size = null;
            if (type.IndexOf('(') < 0)
            {
                switch (type.ToLowerInvariant())
                {
                    case "char":
                    case "varchar":
                    case "nchar":
                    case "nvarchar":
                    case "binary":
                    case "varbinary":
                        size = column.ColumnMaxLen == -1 ? "(max)" : DBColumnInfo.FormatSingleObject(column.ColumnMaxLen);
                        break;
                    case "decimal":
                    case "numeric":
                        string ps = column.ToSQLPercisionSacle();
                        size = ps == null ? null : "(" + ps + ")";
                        break;
                }
            }
            string identity = column.AutoIncrement == null ? null
                : string.Format(" IDENTITY({0},{1})", column.AutoIncrement.SeedValue, column.AutoIncrement.IncrValue);
            return string.Format("[{0}] {1}{2}{3} {4}", column.ColumnName.Replace("]", "]]"), type, size, identity,
                followNullable && column.ColumnNullable ? "NULL" : "NOT NULL");
        }
    }
}
