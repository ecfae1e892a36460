/*
 * Describes what each sync driver supports and how a client should check and fill in a sync
 * address. For each driver it holds the database type, the name and the support text, a set of
 * rules for the address inputs, and the character sets on offer. The Coll types are BaseColl lists
 * of these. SyncAddressEncodingInfoSet nests one charset list inside another, so it is a list of
 * lists.
 */
using System;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DataConnector;

namespace TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity
{
    /// <summary>
    /// 同步驱动信息
    /// </summary>
    [Serializable]
    public class DBSyncerInfo
    {
        private DBVersion _dbType;
        private string _name;
        private string _supportContent;

        public DBVersion DBType { get { return _dbType; } set { _dbType = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string SupportContent { get { return _supportContent; } set { _supportContent = value; } }
    }

    [Serializable]
    public class DBSyncerInfoColl : BaseColl<DBSyncerInfo>
    {
    }

    /// <summary>
    /// Tells the client whether an address field is required, optional or disabled.
    /// </summary>
    public enum SyncAddressValidatorType
    {
        NeedInput,
        Need,
        Option,
        Closed,
    }

    /// <summary>
    /// 同步地址的输入校验信息(one per syncer, in the registry's order)
    /// </summary>
    [Serializable]
    public class SyncAddressValidInfo
    {
        /// <summary>
        /// Each CHK_ field is the rule for one address input. A new instance has every rule at
        /// NeedInput, the enum's first (zero) member, so a rule that is never set still asks for
        /// input.
        /// </summary>
        private SyncAddressValidatorType _chkAddr;
        private SyncAddressValidatorType _chkCharset;
        private SyncAddressValidatorType _chkDbName;
        private SyncAddressValidatorType _chkDbo;
        private SyncAddressValidatorType _chkPwd;
        private SyncAddressValidatorType _chkUid;
        private SyncAddressValidatorType _chkWinAcc;
        /// <summary>
        /// Stays false unless it is set.
        /// </summary>
        private bool _canQueryCatalogList;

        public SyncAddressValidatorType CHK_ADDR { get { return _chkAddr; } set { _chkAddr = value; } }
        public SyncAddressValidatorType CHK_CHARSET { get { return _chkCharset; } set { _chkCharset = value; } }
        public SyncAddressValidatorType CHK_DBNAME { get { return _chkDbName; } set { _chkDbName = value; } }
        public SyncAddressValidatorType CHK_DBO { get { return _chkDbo; } set { _chkDbo = value; } }
        public SyncAddressValidatorType CHK_PWD { get { return _chkPwd; } set { _chkPwd = value; } }
        public SyncAddressValidatorType CHK_UID { get { return _chkUid; } set { _chkUid = value; } }
        public SyncAddressValidatorType CHK_WINACC { get { return _chkWinAcc; } set { _chkWinAcc = value; } }
        public bool CAN_QUERY_CATALOG_LIST { get { return _canQueryCatalogList; } set { _canQueryCatalogList = value; } }
    }

    [Serializable]
    public class SyncAddressValidInfoColl : BaseColl<SyncAddressValidInfo>
    {
    }

    /// <summary>
    /// 字符集信息, as MySQL's SHOW CHARACTER SET lists it.
    /// </summary>
    [Serializable]
    public class SyncAddressEncodingInfo
    {
        private string _charset;
        private string _description;
        private string _defaultCollation;
        /// <summary>
        /// Most bytes one character can take in this charset, the Maxlen column of SHOW CHARACTER
        /// SET.
        /// </summary>
        private int _maxLen;

        /// <summary>
        /// Leaves the strings null and MaxLen at 0, so the object can be built empty and filled
        /// through its properties.
        /// </summary>
        public SyncAddressEncodingInfo()
        {
        }

        /// <summary>
        /// Takes the values in the order SHOW CHARACTER SET lists its columns: Charset,
        /// Description, Default collation, Maxlen.
        /// </summary>
        public SyncAddressEncodingInfo(string charset, string description, string defaultCollation, int maxLen)
        {
            _charset = charset;
            _description = description;
            _defaultCollation = defaultCollation;
            _maxLen = maxLen;
        }

        public string Charset { get { return _charset; } set { _charset = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public string DefaultCollation { get { return _defaultCollation; } set { _defaultCollation = value; } }
        public int MaxLen { get { return _maxLen; } set { _maxLen = value; } }
    }

    [Serializable]
    public class SyncAddressEncodingInfoColl : BaseColl<SyncAddressEncodingInfo>
    {
    }

    /// <summary>
    /// The charsets of every syncer, one list per syncer.
    /// </summary>
    [Serializable]
    public class SyncAddressEncodingInfoSet : BaseColl<SyncAddressEncodingInfoColl>
    {
    }
}
