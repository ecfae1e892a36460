using System;
using TorlaLia.DataConnector;

namespace App.DataAccess
{
    public static class DataProviderFactory
    {
        /// <summary>
        /// A new, unconnected connector for the database type. subVersion is not needed by
        /// either connector.
        /// </summary>
        public static IDatabaseConnector CreateConnector(DBVersion version, object subVersion)
        {
            switch (version)
            {
                case DBVersion.SQLServer: return new SqlServerDatabaseConnector();
                case DBVersion.MySql: return new MySqlDatabaseConnector();
                default: throw new NotSupportedException("DBVersion " + version);
            }
        }

        /// <summary>
        /// By the DBVersion member name ("SQLServer", "MySql"; case ignored).
        /// </summary>
        public static IDatabaseConnector CreateConnector(string versionName, object subVersion)
        {
            return CreateConnector((DBVersion)Enum.Parse(typeof(DBVersion), versionName, true), subVersion);
        }
    }
}
