/*
 * Describes a database sync project as stored data. This covers the project record with its
 * config, source and target addresses and notifiers, and the collection that issues project UIDs.
 * It also covers one item per copied table or view and each item's transfer options. All members
 * are plain properties with no checks, and the only logic works out an item's target name and
 * display name.
 */
using System;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DevFrameworkLib.ExternalNotifier.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;

namespace TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity
{
    /// <summary>
    /// 数据库同步项目: two addresses, the options and the tables to keep in step.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "DBSyncProjectInfo")]
    public class DBSyncProjectInfo : BaseSyncProjectInfo
    {
        /// <summary>
        /// None of these fields has an initializer, so ConfigInfo, both addresses, TransContent and
        /// OuterNotifier read as null until they are set.
        /// </summary>
        private string _guid;
        private DBSyncConfigInfo _configInfo;
        private SyncAddress _sourceAddress;
        private SyncAddress _destAddress;
        private uint _sourceUniqueValue;
        private DBSyncProjectItemColl _transContent;
        private ExternalNotifierObjectColl _outerNotifier;

        public string GUID { get { return _guid; } set { _guid = value; } }
        public DBSyncConfigInfo ConfigInfo { get { return _configInfo; } set { _configInfo = value; } }
        public SyncAddress SourceAddress { get { return _sourceAddress; } set { _sourceAddress = value; } }
        public SyncAddress DestAddress { get { return _destAddress; } set { _destAddress = value; } }

        /// <summary>
        /// The value this project writes to the source-id column in exchange and multi-source modes (0 = none).
        /// </summary>
        public uint SourceUniqueValue { get { return _sourceUniqueValue; } set { _sourceUniqueValue = value; } }

        public DBSyncProjectItemColl TransContent { get { return _transContent; } set { _transContent = value; } }
        public ExternalNotifierObjectColl OuterNotifier { get { return _outerNotifier; } set { _outerNotifier = value; } }
    }

    /// <summary>
    /// XmlRoot fixes the root element to DBSyncProjectInfoColl under XmlSerializer, and the Items
    /// and IDENTITY members come from BaseIdeList.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "DBSyncProjectInfoColl")]
    public class DBSyncProjectInfoColl : BaseIdeList<DBSyncProjectInfo>
    {
    }

    /// <summary>
    /// 同步对象: one source table or view and the target table it is copied to.
    /// </summary>
    [Serializable]
    public class DBSyncProjectItem : BaseObject
    {
        /// <summary>
        /// OrderID is a plain int, and nothing here sorts by it or keeps it unique.
        /// </summary>
        private int _orderID;
        private string _sourceSchema;
        private string _sourceObjectName;
        private string _sourceObjectType;
        private string _destObjectName;
        /// <summary>
        /// This stays null until set, like the project's own settings.
        /// </summary>
        private DBSyncProjectItemTransContent _transContent;

        public int OrderID { get { return _orderID; } set { _orderID = value; } }
        public string SourceSchema { get { return _sourceSchema; } set { _sourceSchema = value; } }
        public string SourceObjectName { get { return _sourceObjectName; } set { _sourceObjectName = value; } }

        /// <summary>
        /// "TABLE" or "VIEW".
        /// </summary>
        public string SourceObjectType { get { return _sourceObjectType; } set { _sourceObjectType = value; } }

        /// <summary>
        /// The target table's name; empty means the source object's name.
        /// </summary>
        public string DestObjectName { get { return _destObjectName; } set { _destObjectName = value; } }

        public DBSyncProjectItemTransContent TransContent { get { return _transContent; } set { _transContent = value; } }

        public string ToRealObjectName()
        {
            // Falls back to the source name only when the target name is null or empty. For
            // example, source "Orders" with target "" gives "Orders", and with target "OrdersCopy"
            // gives "OrdersCopy". A name made only of spaces still counts as set.
            return string.IsNullOrEmpty(_destObjectName) ? _sourceObjectName : _destObjectName;
        }

        public string ToDisplaySourceName(string separator)
        {
            // The caller chooses the separator. For example, schema "dbo" with "." gives
            // "dbo.Orders", and a null or empty schema gives just "Orders" with no leading
            // separator.
            return string.IsNullOrEmpty(_sourceSchema) ? _sourceObjectName : _sourceSchema + separator + _sourceObjectName;
        }
    }

    /// <summary>
    /// 同步对象的传输选项
    /// </summary>
    [Serializable]
    public class DBSyncProjectItemTransContent
    {
        private string _transConds;
        private bool _isMultiSource;
        private bool _isOldArchMode;
        private bool _keepStructNormal;
        /// <summary>
        /// Each conversion setting sits beside its own int Order value. The language conversion
        /// defaults to StringLanguageConversion.Null, the enum's 0.
        /// </summary>
        private Conversion.StringLanguageConversion _convert_String_LangType;
        private int _convert_String_LangType_Order;
        /// <summary>
        /// The charset names are free text, are not checked against any encoding here, and stay
        /// null until set.
        /// </summary>
        private string _convert_String_CharsetTypeFrom;
        private string _convert_String_CharsetTypeTo;
        private int _convert_String_CharsetType_Order;
        /// <summary>
        /// The Force pair is kept apart from the Convert pair, each with its own From, To and Order
        /// values.
        /// </summary>
        private string _force_String_CharsetTypeFrom;
        private string _force_String_CharsetTypeTo;
        private int _force_String_CharsetType_Order;

        /// <summary>
        /// The WHERE condition that selects the source rows to copy.
        /// </summary>
        public string TransConds { get { return _transConds; } set { _transConds = value; } }
        public bool IsMultiSource { get { return _isMultiSource; } set { _isMultiSource = value; } }
        public bool IsOldArchMode { get { return _isOldArchMode; } set { _isOldArchMode = value; } }
        public bool KeepStructNormal { get { return _keepStructNormal; } set { _keepStructNormal = value; } }
        public Conversion.StringLanguageConversion Convert_String_LangType { get { return _convert_String_LangType; } set { _convert_String_LangType = value; } }
        public int Convert_String_LangType_Order { get { return _convert_String_LangType_Order; } set { _convert_String_LangType_Order = value; } }
        public string Convert_String_CharsetTypeFrom { get { return _convert_String_CharsetTypeFrom; } set { _convert_String_CharsetTypeFrom = value; } }
        public string Convert_String_CharsetTypeTo { get { return _convert_String_CharsetTypeTo; } set { _convert_String_CharsetTypeTo = value; } }
        public int Convert_String_CharsetType_Order { get { return _convert_String_CharsetType_Order; } set { _convert_String_CharsetType_Order = value; } }
        public string Force_String_CharsetTypeFrom { get { return _force_String_CharsetTypeFrom; } set { _force_String_CharsetTypeFrom = value; } }
        public string Force_String_CharsetTypeTo { get { return _force_String_CharsetTypeTo; } set { _force_String_CharsetTypeTo = value; } }
        public int Force_String_CharsetType_Order { get { return _force_String_CharsetType_Order; } set { _force_String_CharsetType_Order = value; } }
    }
}
