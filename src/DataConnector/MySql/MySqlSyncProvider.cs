/*
 * Describes a MySQL sync provider to the sync framework by overriding SyncerBase members. It
 * reports a fixed identity, says which connection-address fields are required or optional, and
 * offers a fixed list of MySQL character-set names. It creates a MySqlDialect per request, bound
 * to the provider's Connector and the caller's cancellation source. It also accepts or rejects the
 * server version the connector reports.
 */
namespace DataConnector.MySql
{
    using System.Threading;
    using App.SyncServices;
    using TorlaLia.DataConnector;
    using TorlaLia.SyncNavigator.SyncLib.Entity;
    using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;

    internal class MySqlSyncProvider : SyncerBase
    {
        public override DBSyncerInfo GetSyncerInfo()
        {
            // DBType here and NativeVersion below both return DBVersion.MySql, so the provider
            // reports one engine type through both members.
            DBSyncerInfo info = new DBSyncerInfo {
                DBType = DBVersion.MySql,
                Name = "MySQL-SYNCER",
                SupportContent = "MySQL (4.x/5.x/6.x)"
            };
            return info;
        }

        public override SyncAddressValidInfo GetAddressValidation()
        {
            // Server address and database name are NeedInput, and the user id is Need. Charset,
            // DBO and password are optional, and the Windows-account field is Closed.
            // CAN_QUERY_CATALOG_LIST is set to true.
            SyncAddressValidInfo info = new SyncAddressValidInfo {
                CHK_ADDR = SyncAddressValidatorType.NeedInput,
                CHK_CHARSET = SyncAddressValidatorType.Option,
                CHK_DBNAME = SyncAddressValidatorType.NeedInput,
                CHK_DBO = SyncAddressValidatorType.Option,
                CHK_PWD = SyncAddressValidatorType.Option,
                CHK_UID = SyncAddressValidatorType.Need,
                CHK_WINACC = SyncAddressValidatorType.Closed,
                CAN_QUERY_CATALOG_LIST = true
            };
            return info;
        }

        public override SyncAddressEncodingInfoColl GetEncodingInfo()
        {
            // Each entry pairs a MySQL charset identifier, such as "utf8", with a display label,
            // and passes null and 0 for the last two arguments. The collection is built anew on
            // every call, so changing one returned collection does not affect later calls.
            SyncAddressEncodingInfoColl coll = new SyncAddressEncodingInfoColl {
                new SyncAddressEncodingInfo("big5", "Big5 Traditional Chinese", null, 0),
                new SyncAddressEncodingInfo("cp850", "DOS West European", null, 0),
                new SyncAddressEncodingInfo("hp8", "HP West European", null, 0),
                new SyncAddressEncodingInfo("koi8r", "KOI8-R Relcom Russian", null, 0),
                new SyncAddressEncodingInfo("latin1", "cp1252 West European", null, 0),
                new SyncAddressEncodingInfo("latin2", "ISO 8859-2 Central European", null, 0),
                new SyncAddressEncodingInfo("swe7", "7bit Swedish", null, 0),
                new SyncAddressEncodingInfo("ascii", "US ASCII", null, 0),
                new SyncAddressEncodingInfo("ujis", "EUC-JP Japanese", null, 0),
                new SyncAddressEncodingInfo("sjis", "Shift-JIS Japanese", null, 0),
                new SyncAddressEncodingInfo("hebrew", "ISO 8859-8 Hebrew", null, 0),
                new SyncAddressEncodingInfo("tis620", "TIS620 Thai", null, 0),
                new SyncAddressEncodingInfo("euckr", "EUC-KR Korean", null, 0),
                new SyncAddressEncodingInfo("koi8u", "KOI8-U Ukrainian", null, 0),
                new SyncAddressEncodingInfo("gb2312", "GB2312 Simplified Chinese", null, 0),
                new SyncAddressEncodingInfo("greek", "ISO 8859-7 Greek", null, 0),
                new SyncAddressEncodingInfo("cp1250", "Windows Central European", null, 0),
                new SyncAddressEncodingInfo("gbk", "GBK Simplified Chinese", null, 0),
                new SyncAddressEncodingInfo("latin5", "ISO 8859-9 Turkish", null, 0),
                new SyncAddressEncodingInfo("armscii8", "ARMSCII-8 Armenian", null, 0),
                new SyncAddressEncodingInfo("utf8", "UTF-8 Unicode", null, 0),
                new SyncAddressEncodingInfo("ucs2", "UCS-2 Unicode", null, 0),
                new SyncAddressEncodingInfo("cp866", "DOS Russian", null, 0),
                new SyncAddressEncodingInfo("keybcs2", "DOS Kamenicky Czech-Slovak", null, 0),
                new SyncAddressEncodingInfo("macce", "Mac Central European", null, 0),
                new SyncAddressEncodingInfo("macroman", "Mac West European", null, 0),
                new SyncAddressEncodingInfo("cp852", "DOS Central European", null, 0),
                new SyncAddressEncodingInfo("latin7", "ISO 8859-13 Baltic", null, 0),
                new SyncAddressEncodingInfo("cp1251", "Windows Cyrillic", null, 0),
                new SyncAddressEncodingInfo("cp1256", "Windows Arabic", null, 0),
                new SyncAddressEncodingInfo("cp1257", "Windows Baltic", null, 0),
                new SyncAddressEncodingInfo("binary", "Binary pseudo charset", null, 0),
                new SyncAddressEncodingInfo("geostd8", "GEOSTD8 Georgian", null, 0),
                new SyncAddressEncodingInfo("cp932", "SJIS for Windows Japanese", null, 0),
                new SyncAddressEncodingInfo("eucjpms", "UJIS for Windows Japanese", null, 0)
            };
            return coll;
        }

        /// <summary>
        /// The returned ISyncTable is a new MySqlDialect on each call, sharing this provider's
        /// Connector. It keeps the given CancellationTokenSource so the caller can cancel its work.
        /// </summary>
        public override ISyncTable CreateSyncState(CancellationTokenSource cancellationTokenSource)
        {
            return new MySqlDialect(this.Connector, cancellationTokenSource);
        }

        /// <summary>
        /// The out parameter holds the raw GetNativeConnection result before the check. So when the
        /// method returns false, the caller still receives the reported version. Only
        /// DBMySqlVersion2 values from MYSQL_4X through MYSQL_9X return true. For example, MYSQL_5X
        /// returns true, while any other enum value falls to the default and returns false.
        /// </summary>
        public override bool TryGetSession(out object version)
        {
            version = this.Connector.GetNativeConnection();
            // The unboxing cast throws if GetNativeConnection returns null or a value that is not a
            // DBMySqlVersion2 or its underlying type. Only a returned version reaches the switch.
            switch (((DBMySqlVersion2)version))
            {
                case DBMySqlVersion2.MYSQL_4X:
                case DBMySqlVersion2.MYSQL_5X:
                case DBMySqlVersion2.MYSQL_6X:
                case DBMySqlVersion2.MYSQL_7X:
                case DBMySqlVersion2.MYSQL_8X:
                case DBMySqlVersion2.MYSQL_9X:
                    return true;

                // The default branch covers every DBMySqlVersion2 value not listed above,
                // including any value added to the enum later.
                default:
                    return false;
            }
        }

        /// <summary>
        /// This override returns the same DBVersion.MySql as the DBType set in GetSyncerInfo.
        /// </summary>
        protected override DBVersion NativeVersion
        {
            get
            {
                return DBVersion.MySql;
            }
        }
    }
}
