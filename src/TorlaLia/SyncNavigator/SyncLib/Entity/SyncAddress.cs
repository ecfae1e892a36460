/*
 * Describes one database endpoint of a sync project: address, catalog, schema, credentials,
 * connection method, charset, timeouts, mask column settings and an optional set of alternate
 * addresses. The class is marked for binary serialization and lists the two connection types as
 * known types for data-contract serialization. It also maps ConnectionComplex to one XML element
 * per type, so the driver settings round-trip whichever of the two is stored.
 * AlternateInfo.IsAddressEmpty tells whether any usable alternate address is set.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorlaLia.DataConnector.Entity.ConnectionComplex;

namespace TorlaLia.SyncNavigator.SyncLib.Entity
{
    /// <summary>
    /// 同步地址: where one side of a sync project connects to.
    /// </summary>
    [Serializable]
    [KnownType(typeof(Connection_MySQL))]
    [KnownType(typeof(Connection_SQLServer))]
    public class SyncAddress
    {
        /// <summary>
        /// Default names of the source mask column, the target mask column and the source-id column. They are
        /// column names in customer databases and must never change.
        /// </summary>
        public const string DEFAULT_RECV_FROM_NAME = "_SYNC_RECV_FROM_V2";
        public const string DEFAULT_RECV_TO_NAME = "_SYNC_RECV_TO_V2";
        public const string DEFAULT_SOURCE_ID_FIELD_NAME = "_SYNC_SOURCE_ID_V2";

        private string _syncerName;
        private string _connAddress;
        private string _dbCatalog;
        private string _dbSchema;
        private string _connUserID;
        private string _connUserPwd;
        private SyncAddressConnMethod _connMethod;
        private string _dbCharset;
        /// <summary>
        /// Must hold null or one of the two listed connection types, because the XML and
        /// data-contract serializers accept only the types declared for it.
        /// </summary>
        private object _connectionComplex;
        /// <summary>
        /// Timeouts start at 30 and 600 unless they are set.
        /// </summary>
        private int _connectionTimeout = 30;
        private int _commandTimeout = 600;
        /// <summary>
        /// Starts true; MaskFieldName has no default here.
        /// </summary>
        private bool _maskAutoMode = true;
        private string _maskFieldName;
        private AlternateInfo _alternateInfo;

        public string SyncerName { get { return _syncerName; } set { _syncerName = value; } }
        public string ConnAddress { get { return _connAddress; } set { _connAddress = value; } }
        public string DbCatalog { get { return _dbCatalog; } set { _dbCatalog = value; } }
        public string DBSchema { get { return _dbSchema; } set { _dbSchema = value; } }
        public string ConnUserID { get { return _connUserID; } set { _connUserID = value; } }
        public string ConnUserPwd { get { return _connUserPwd; } set { _connUserPwd = value; } }
        public SyncAddressConnMethod ConnMethod { get { return _connMethod; } set { _connMethod = value; } }
        public string DBCharset { get { return _dbCharset; } set { _dbCharset = value; } }

        /// <summary>
        /// A Connection_MySQL or a Connection_SQLServer with the driver's extra settings, or null.
        /// </summary>
        [XmlElement(typeof(Connection_MySQL))]
        [XmlElement(typeof(Connection_SQLServer))]
        public object ConnectionComplex { get { return _connectionComplex; } set { _connectionComplex = value; } }

        public int ConnectionTimeout { get { return _connectionTimeout; } set { _connectionTimeout = value; } }
        public int CommandTimeout { get { return _commandTimeout; } set { _commandTimeout = value; } }
        public bool MaskAutoMode { get { return _maskAutoMode; } set { _maskAutoMode = value; } }
        public string MaskFieldName { get { return _maskFieldName; } set { _maskFieldName = value; } }
        public AlternateInfo AlternateInfo { get { return _alternateInfo; } set { _alternateInfo = value; } }
    }

    /// <summary>
    /// 备用地址: source connection addresses tried after ConnAddress.
    /// </summary>
    [Serializable]
    public class AlternateInfo
    {
        /// <summary>
        /// May be null; IsAddressEmpty treats null as having no alternates.
        /// </summary>
        private string[] _alternateAddress;

        public string[] AlternateAddress { get { return _alternateAddress; } set { _alternateAddress = value; } }

        public bool IsAddressEmpty()
        {
            // Returns true when the array is null, empty, or holds only null or empty strings. For
            // example, {"", null} gives true and {"", "db2"} gives false. A string of spaces
            // counts as an address.
            if (_alternateAddress != null)
            {
                foreach (string address in _alternateAddress)
                {
                    if (!string.IsNullOrEmpty(address))
                        return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// DBAccount is 0, the default value of the enum, so a new SyncAddress uses it until ConnMethod
    /// is set.
    /// </summary>
    public enum SyncAddressConnMethod
    {
        DBAccount = 0,
        WinAccount = 1,
    }
}
