/*
 * A serializable list of DBDatabaseInfo entries, adding nothing beyond List.
 */
using System;
using System.Collections.Generic;
namespace TorlaLia.DataConnector.DBSchema.Entity
{
    [Serializable()]
    public class DBDatabaseInfoColl : List<DBDatabaseInfo>
    {
    }
}
