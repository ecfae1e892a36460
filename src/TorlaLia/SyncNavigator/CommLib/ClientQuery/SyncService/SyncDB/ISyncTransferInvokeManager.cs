/*
 * Declares the WCF service contract a client uses to inspect sync addresses on a sync server and
 * to control its sync projects. The query operations test an address, create a database, and list
 * catalogs. They also read table and view structure, column definitions, table sizes and preview
 * rows. Others list the validators, syncer types and address encodings the server supports. The
 * three Manual operations act on a sync project by its Int64 uid: they put it into the server's
 * thread pool, change it, or take it out.
 */
using System;
using System.ServiceModel;
using System.Data;

using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using TorlaLia.SyncNavigator.CommLib.Entity;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;

namespace TorlaLia.SyncNavigator.CommLib.ClientQuery.SyncService.SyncDB
{
    /// <summary>
    /// No Namespace is given here, so WCF uses its default contract namespace. Each
    /// OperationContract Name is DBSYNC_ISYNCTRANSFERINVOKEMANAGER_ followed by the operation in
    /// upper case, and that string, not the C# method name, is what client and server match on.
    /// Renaming a method is harmless, but editing a Name breaks existing clients. Five results come
    /// wrapped in OperationResult&lt;T&gt;. Adding a project to or removing it from the thread pool
    /// reports a SyncInvokeResultCode, while changing a project reports only a Boolean.
    /// QuerySyncAddressPreviewData returns a DataTable over the wire, so its rows must hold
    /// serializable values.
    /// </summary>
    [ServiceContract]
    public interface ISyncTransferInvokeManager
    {
        /// <summary>
        /// 測試同步地址的有效性
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_TESTSYNCADDRESS")]
        SyncConnectResult TestSyncAddress(SyncAddress addr);

        /// <summary>
        /// 创建一个Cataglog数据库
        /// </summary> 
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_CREATENEWDATABASE")]
        bool CreateNewDatabase(SyncAddress addr, String dbName);

        /// <summary>
        /// 枚举同步地址的目录
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_ENUMSYNCADDRESSCATALOG")]
        OperationResult<string[]> EnumSyncAddressCatalog(SyncAddress addr);

        /// <summary>
        /// 查询所有校验器信息
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_QUERYALLVALIDATORINFO")]
        SyncAddressValidInfoColl QueryAllValidatorInfo();

        /// <summary>
        /// 查询该服务器上同步地址支持的类型
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_QUERYALLSUPPORTEDINFO")]
        DBSyncerInfoColl QueryAllSupportedInfo();

        /// <summary>
        /// 查询该服务器上所有的地址编码信息
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_QUERYALLADDRENCODINGINFO")]
        SyncAddressEncodingInfoSet QueryAllAddrEncodingInfo();

        /// <summary>
        /// 查询同步地址特定架构（目录+模式）下的对象集合
        /// </summary>
        /// <param name="addr">同步地址对象</param>
        /// <param name="addTable">包含表对象</param>
        /// <param name="addView">包含视图对象</param>
        /// <param name="filterCatalog">过滤结果集的目录名称</param>
        /// <param name="filterSchema">过滤结果集的模式名称</param>
        /// <param name="filterSystem">过滤系统表</param>
        /// <returns>对象名称对集合</returns>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_QUERYSYNCADDRESSDBSTRUCT")]
        OperationResult<DBStructInfo> QuerySyncAddressDBStruct(SyncAddress addr, Boolean addTable, Boolean addView,
                                                               String filterCatalog, String filterSchema, Boolean filterSystem);

        /// <summary>
        /// 查询一组数据库对象，返回结果集为对应的SIZE大小
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_QUERYAUTOSORTBYTABLESIZE")]
        OperationResult<long[]> QueryAutoSortByTableSize(SyncAddress addr, string[] objectNames);

        /// <summary>
        /// 查询同步地址特定的表或视图
        /// </summary>  
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_QUERYSYNCADDRESSTABLESTRUCT")]
        OperationResult<DBColumnStructInfoColl> QuerySyncAddressDBTableStruct(SyncAddress addr, String catalog,
                                                                              String schema, String objectName);

        /// <summary>
        /// 查询同步地址特定架构下的对象的一批预览数据
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_QUERYSYNCADDRESSPREVIEWDATA")]
        OperationResult<DataTable> QuerySyncAddressPreviewData(SyncAddress addr, uint top, String catalog, String schema, String objectName, String[] fields);

        /// <summary>
        /// 手动放入该同步工程到线程池
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_MANUALADDTOTHREADPOOL")]
        SyncInvokeResultCode ManualAddToThreadPool(Int64 uid);

        /// <summary>
        /// 手动更改同步工程
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_MANUALCHANGESYNCPROJECT")]
        Boolean ManualChangeSyncProject(Int64 uid);

        /// <summary>
        /// 手动从线程池中删除任务
        /// </summary>
        [OperationContract(Name = "DBSYNC_ISYNCTRANSFERINVOKEMANAGER_MANUALDELFROMTHREADPOOL")]
        SyncInvokeResultCode ManualDelFromThreadPool(Int64 uid);
    }

}
