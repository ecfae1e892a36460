namespace TorlaLia.DataConnector
{
    /// <summary>
    /// 数据库类型. The names are read as text too ("MySql", "SQLServer").
    /// </summary>
    public enum DBVersion
    {
        Unknown = 0,
        SQLServer = 1,
        MySql = 2,
    }

    /// <summary>
    /// SQL Server versions a syncer accepts.
    /// </summary>
    public enum DBMSSqlVersion2
    {
        UNKNOWN = 0,
        SQL_2000,
        SQL_2005,
        SQL_2008,
        SQL_2012,
        SQL_2014,
    }

    /// <summary>
    /// MySQL versions a syncer accepts, by major version.
    /// </summary>
    public enum DBMySqlVersion2
    {
        UNKNOWN = 0,
        MYSQL_4X,
        MYSQL_5X,
        MYSQL_6X,
        MYSQL_7X,
        MYSQL_8X,
        MYSQL_9X,
    }

    /// <summary>
    /// Schema collections a connector can list.
    /// </summary>
    public enum DBSchemaType
    {
        MetaDataCollections,
        Databases,
        Tables,
        Views,
        Columns,
        Indexes,
        IndexColumns,
        ForeignKeys,
        Procedures,
        DataTypes,
    }
}
