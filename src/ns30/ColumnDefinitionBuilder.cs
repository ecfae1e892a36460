using System;
using TorlaLia.DataConnector.DBSchema.Entity;

namespace ns30
{
    /// <summary>
    /// One MySQL column definition for CREATE TABLE / ALTER TABLE ADD, e.g.
    /// "`Name` varchar(50) NULL" or "`Id` int NOT NULL AUTO_INCREMENT".
    /// </summary>
    public static class ColumnDefinitionBuilder
    {
        /// <summary>
        /// followNullable false forces NOT NULL (key and mask columns).
        /// </summary>
        public static string SqlDatatypeToDbType(DBColumnInfo column, bool followNullable)
        {
            string type = column.ColumnType_Converted ?? column.ColumnType;
            string size = null;
            if (type.IndexOf('(') < 0)
            {
                switch (type.ToLowerInvariant())
                {
                    case "char":
                    case "varchar":
                    case "binary":
                    case "varbinary":
                        size = DBColumnInfo.FormatSingleObject(column.ColumnMaxLen);
                        break;
                    case "enum":
                    case "set":
                    case "bit":
                    case "datetime":
                    case "timestamp":
                    case "time":
                        // The value list, width or fraction stands only in the full type, e.g. enum('a','b'), bit(8), datetime(3).
                        string full = column.ColumnTypeDisplay;
                        size = full != null && full.IndexOf('(') > 0 ? full.Substring(full.IndexOf('(')) : null;
                        break;
                    case "decimal":
                    case "numeric":
                        string ps = column.ToSQLPercisionSacle();
                        size = ps == null ? null : "(" + ps + ")";
                        break;
                }
            }
            return string.Format("`{0}` {1}{2}{3} {4}{5}", column.ColumnName.Replace("`", "``"), type, size,
                column.IsSigined == DBColumnInfo.IS_UNSIGNED ? " unsigned" : null,
                followNullable && column.ColumnNullable ? "NULL" : "NOT NULL",
                column.AutoIncrement == null ? null : " AUTO_INCREMENT");
        }
    }
}
