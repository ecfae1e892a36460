/*
 * A serializable list of DBTableInfo entries, adding nothing beyond List.
 */
using System;
using System.Collections.Generic;
namespace TorlaLia.DataConnector.DBSchema.Entity
{
    [Serializable()]
    public class DBTableInfoColl : List<DBTableInfo>
    {
    }
}
