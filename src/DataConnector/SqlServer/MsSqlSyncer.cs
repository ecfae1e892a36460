/*
 * Supplies the SQL Server syncer: it describes itself to the registry under the name
 * "MSSQL-SYNCER", says which address fields are required, optional or closed, fixes the connector
 * version to SQL Server for the shared base logic, and wraps the shared connector in a
 * SqlServerDialect for sync state.
 */
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using App.DataAccess;
using App.SyncServices;
using App.Models;

namespace DataConnector.SqlServer
{
    internal class MsSqlSyncer : SyncerBase
    {
        public override DBSyncerInfo GetSyncerInfo()
        {
            DBSyncerInfo dbsyncerInfo = new DBSyncerInfo();
            dbsyncerInfo.DBType = DBVersion.SQLServer;
            // SyncerRegistry matches SyncAddress.SyncerName against this Name, so changing it
            // breaks lookups of saved addresses.
            dbsyncerInfo.Name = "MSSQL-SYNCER";
            dbsyncerInfo.SupportContent = "Microsoft SQL Server (2000/2005/2008/2012/2014)";
            return dbsyncerInfo;
        }
        public override SyncAddressValidInfo GetAddressValidation()
        {
            SyncAddressValidInfo info = new SyncAddressValidInfo();
            info.CHK_ADDR = SyncAddressValidatorType.NeedInput;
            // The charset field is closed for this syncer, and GetEncodingInfo returns an empty
            // collection to match.
            info.CHK_CHARSET = SyncAddressValidatorType.Closed;
            info.CHK_DBNAME = SyncAddressValidatorType.NeedInput;
            info.CHK_DBO = SyncAddressValidatorType.Option;
            info.CHK_PWD = SyncAddressValidatorType.Option;
            info.CHK_UID = SyncAddressValidatorType.Need;
            info.CHK_WINACC = SyncAddressValidatorType.Option;
            info.CAN_QUERY_CATALOG_LIST = true;
            return info;
        }

        public override SyncAddressEncodingInfoColl GetEncodingInfo()
        {
            return new SyncAddressEncodingInfoColl();
        }

        protected override DBVersion NativeVersion
        {
            get
            {
                return DBVersion.SQLServer;
            }
        }
        public override bool TryGetSession(out object session)
        {
            session = Connector.GetNativeConnection();
            // The native connection is assigned to the out parameter first; the method returns
            // true only when that value, cast to DBMSSqlVersion2, is one of the five listed
            // versions.
            switch ((DBMSSqlVersion2)session)
            {
                case DBMSSqlVersion2.SQL_2000:
                case DBMSSqlVersion2.SQL_2005:
                case DBMSSqlVersion2.SQL_2008:
                case DBMSSqlVersion2.SQL_2012:
                case DBMSSqlVersion2.SQL_2014:
                    return true;
                default:
                    return false;
            }
        }
        public override ISyncTable CreateSyncState(System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            // Uses the base class's current connector, which stays null until a connect call has
            // run EnsureClient.
            return new SqlServerDialect(Connector, cancellationTokenSource);
        }
    }
}
