/*
 * Chooses the SQL Server or MySQL implementation from the connector's Version. Any other version
 * throws NotSupportedException with a message such as "DBVersion X". Create returns a schema
 * reader bound to that connector. smethod_1 returns a new error classifier that does not keep the
 * connector.
 */
using System;
using App.DataAccess;
using App.SchemaSync;
using TorlaLia.DataConnector;

namespace ns27
{
    /// <summary>
    /// The schema reader and the error classifier for a connector's database.
    /// </summary>
    public static class SchemaReader
    {
        public static ISchemaProvider Create(IDatabaseConnector connector)
        {
            switch (connector.Version)
            {
                case DBVersion.SQLServer: return new SqlServerSchemaProvider(connector);
                case DBVersion.MySql: return new MySqlSchemaProvider(connector);
                default: throw new NotSupportedException("DBVersion " + connector.Version);
            }
        }

        public static IExceptionFilter smethod_1(IDatabaseConnector connector)
        {
            switch (connector.Version)
            {
                case DBVersion.SQLServer: return new SqlServerExceptionFilter();
                case DBVersion.MySql: return new MySqlExceptionFilter();
                default: throw new NotSupportedException("DBVersion " + connector.Version);
            }
        }
    }
}
