/*
 * Carries the parameter values of one data sync run as plain get/set pairs with no logic of its
 * own. Each public property reads and writes exactly one private field, and each field's
 * initializer is the value a new instance starts with. No setter checks ranges or combinations, so
 * a negative thread count, a zero buffer size or several scenario modes switched on together are
 * stored as given and left to the code that reads them. The class is marked Serializable, so the
 * whole set can be saved and restored as one object.
 */
using System;


namespace TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity
{
    /// <summary>
    /// 数据同步参数视图类（只包含参数值）
    /// </summary>
    [Serializable]
    public class DBSyncConfigInfo
    {
        /// <summary>
        /// A new instance starts from these initializer values, and only the property setters
        /// change them afterwards.
        /// </summary>
        private bool _content_AllowCreateNewTable = true;
        /// <summary>
        /// Off by default, so the destination structure is left as it is unless a caller sets this
        /// to true.
        /// </summary>
        private bool _content_AllowRewriterDestStruct = false;
        /// <summary>
        /// Off by default, which means redundant objects on the other end may be deleted unless
        /// this is turned on.
        /// </summary>
        private bool _content_Deny_DeleteRedundance = false;
        /// <summary>
        /// Off by default, so update errors are not ignored unless a caller allows it.
        /// </summary>
        private bool _content_ContinueUpdateOnError = false;
        /// <summary>
        /// Both optimize switches, for source and destination, start as true.
        /// </summary>
        private bool _optimize_AllowOptimizeSource = true;
        private bool _optimize_AllowOptimizeDest = true;
        /// <summary>
        /// Transactions for inserts and updates are on by default.
        /// </summary>
        private bool _optimize_AllowTransaction = true;
        /// <summary>
        /// On by default; the property description ties turning it off to the destination table
        /// being empty in some cases.
        /// </summary>
        private bool _optimize_AllowFastDataCompare = true;
        /// <summary>
        /// Defaults to one thread per object. The property description gives 0 the meaning of
        /// adjusting by database type, and the setter accepts any int, including negatives.
        /// </summary>
        private int _optmize_MaxThreadCount = 1;
        /// <summary>
        /// Both automatic switches, primary key generation and length calculation, start as true.
        /// </summary>
        private bool _optimize_AllowAutoGenPK = true;
        private bool _optimize_AllowAutoCalcPerCount = true;
        /// <summary>
        /// Network stability mode and structure caching both start off.
        /// </summary>
        private bool _optimize_IncreaseNetworkStab = false;
        private bool _optimize_CacheDBStruct = false;
        /// <summary>
        /// The unit is KB, so 1024 means 1 MB for each receive.
        /// </summary>
        private int _buffer_ReceiveBufferSize = 1024; //注意:字段默认值与FieldsDynSetting/ProjectSetting保持一致.
        /// <summary>
        /// Also in KB: a 1024 KB polling buffer used when comparing data.
        /// </summary>
        private int _buffer_PollingBufferSize = 1024;
        /// <summary>
        /// 100 KB for large-object handling, which is much smaller than the two 1024 KB buffers
        /// above.
        /// </summary>
        private int _buffer_BlobBufferSize = 100;
        /// <summary>
        /// Combining sent data into batches is on by default.
        /// </summary>
        private bool _buffer_CombineSendData = true;
        /// <summary>
        /// Strict type compatibility checking is off by default.
        /// </summary>
        private bool _check_CommValCheck = false;
        /// <summary>
        /// Writing the sync log to a file is on by default.
        /// </summary>
        private bool _other_WriteSyncLog = true;
        /// <summary>
        /// This switch pairs with the numeric value on the next field; that value stays at 100 even
        /// while the switch is off.
        /// </summary>
        private bool _other_UseDownspeeding = false;
        private int _other_UseDownspeedingVAL = 100;
        /// <summary>
        /// This switch pairs with the string value below it, which has no initializer and stays
        /// null until set; the class does not check its format.
        /// </summary>
        private bool _other_UseXLock = false;
        private string _other_UseXLockVAL;
        /// <summary>
        /// Time zone conversion is on by default.
        /// </summary>
        private bool _other_mysql_Use_TimeZone = true;
        /// <summary>
        /// This switch pairs with the count below it; the count defaults to 1 and is kept even
        /// while retrying is off.
        /// </summary>
        private bool _other_retryIfFailed = false;
        private int _other_retryIfFailedCount = 1;
        /// <summary>
        /// Memory recycling is off by default.
        /// </summary>
        private bool _other_RecycleMemory = false;
        /// <summary>
        /// The increment mode for older data objects is on by default.
        /// </summary>
        private bool _component_UseAutoIncrement = true;
        /// <summary>
        /// These four SQL event texts and the follow-up project name all default to null, meaning
        /// nothing is set; the class stores the text as given without parsing it.
        /// </summary>
        private string _event_InvokeSqlBeforeExec_Source;
        private string _event_InvokeSqlBeforeExec_Dest;
        private string _event_InvokeSqlAfterSucc_Source;
        private string _event_InvokeSqlAfterSucc_Dest;
        private string _run_RunOtherProjectWhenSync_Succ;
        /// <summary>
        /// This value is held as a string rather than a bool and stays null until it is set.
        /// </summary>
        private string _other_AutoChangeLatin1Charset;
        /// <summary>
        /// Every scenario switch starts as false, and the class does not stop more than one of them
        /// from being true at the same time.
        /// </summary>
        private bool _scenario_ForRemixedSource = false;
        private bool _scenario_modeEXCHW1 = false;
        private bool _scenario_modeEXCHR1 = false;
        private bool _scenario_ForBulkDB = false;
        private bool _scenario_NoTransForOT = false;

        /// <summary>
        /// 数据表不存在时允许从源端自动创建表
        /// </summary>
        public bool Content_AllowCreateNewTable { get => _content_AllowCreateNewTable; set => _content_AllowCreateNewTable = value; }
        /// <summary>
        /// 存储过程必须先删除再重建
        /// </summary>
        public bool Content_AllowRewriterDestStruct { get => _content_AllowRewriterDestStruct; set => _content_AllowRewriterDestStruct = value; }
        /// <summary>
        /// 禁止删除端多余的对象
        /// </summary>
        public bool Content_Deny_DeleteRedundance { get => _content_Deny_DeleteRedundance; set => _content_Deny_DeleteRedundance = value; }
        /// <summary>
        /// 更新数据时忽略错误继续执行
        /// </summary>
        public bool Content_ContinueUpdateOnError { get => _content_ContinueUpdateOnError; set => _content_ContinueUpdateOnError = value; }
        /// <summary>
        /// 允许对源端数据库和表进行优化(重建时间索引)
        /// </summary>
        public bool Optimize_AllowOptimizeSource { get => _optimize_AllowOptimizeSource; set => _optimize_AllowOptimizeSource = value; }
        /// <summary>
        /// 允许对目对数据库和表进行优化(重建时间索引)
        /// </summary>
        public bool Optimize_AllowOptimizeDest { get => _optimize_AllowOptimizeDest; set => _optimize_AllowOptimizeDest = value; }
        /// <summary>
        /// 数据表插入和修改使用事务处理
        /// </summary>
        public bool Optimize_AllowTransaction { get => _optimize_AllowTransaction; set => _optimize_AllowTransaction = value; }
        /// <summary>
        /// 取消后在更新数比较数据时在某些条件下要确保目录表是空表
        /// </summary>
        public bool Optimize_AllowFastDataCompare { get => _optimize_AllowFastDataCompare; set => _optimize_AllowFastDataCompare = value; }
        /// <summary>
        /// 单个对象处理允许最大线程数,0表示为按数据库类型自动调整
        /// </summary>
        public int Optmize_MaxThreadCount { get => _optmize_MaxThreadCount; set => _optmize_MaxThreadCount = value; }
        /// <summary>
        /// 使用目标表的主键字段当作同步表的主键（通常用于临时过渡表中避免产生重复记录）
        /// </summary>
        public bool Optimize_AllowAutoGenPK { get => _optimize_AllowAutoGenPK; set => _optimize_AllowAutoGenPK = value; }
        /// <summary>
        /// 自动计算无主键且允许重复项所占用字段的最大长度
        /// </summary>
        public bool Optimize_AllowAutoCalcPerCount { get => _optimize_AllowAutoCalcPerCount; set => _optimize_AllowAutoCalcPerCount = value; }
        /// <summary>
        /// 通信增强(减少瞬时并发数量)
        /// </summary>
        public bool Optimize_IncreaseNetworkStab { get => _optimize_IncreaseNetworkStab; set => _optimize_IncreaseNetworkStab = value; }
        /// <summary>
        /// 开启表结构Meta信息缓存(袁NETAdapter表结构变化则应当同时清空所有IP的缓存结构记录)
        /// </summary>
        public bool Optimize_CacheDBStruct { get => _optimize_CacheDBStruct; set => _optimize_CacheDBStruct = value; }
        /// <summary>
        /// 单次接收数据缓冲区大小(单位:KB) 
        /// </summary>
        public int Buffer_ReceiveBufferSize { get => _buffer_ReceiveBufferSize; set => _buffer_ReceiveBufferSize = value; }
        /// <summary>
        /// 比较时轮询数据缓冲区大小(单位:KB)
        /// </summary>
        public int Buffer_PollingBufferSize { get => _buffer_PollingBufferSize; set => _buffer_PollingBufferSize = value; }
        /// <summary>
        /// 大件处理缓冲区大小(单位:KB)
        /// </summary>
        public int Buffer_BlobBufferSize { get => _buffer_BlobBufferSize; set => _buffer_BlobBufferSize = value; }
        /// <summary>
        /// 开启自动批量操作
        /// </summary>
        public bool Buffer_CombineSendData { get => _buffer_CombineSendData; set => _buffer_CombineSendData = value; }
        /// <summary>
        /// 严格校验数据类型兼容性
        /// </summary>
        public bool Check_CommValCheck { get => _check_CommValCheck; set => _check_CommValCheck = value; }
        /// <summary>
        /// 记录同步日志到文件
        /// </summary>
        public bool Other_WriteSyncLog { get => _other_WriteSyncLog; set => _other_WriteSyncLog = value; }
        /// <summary>
        /// 每次批量化最大处理记录数量
        /// </summary>
        public bool Other_UseDownspeeding { get => _other_UseDownspeeding; set => _other_UseDownspeeding = value; }
        /// <summary>
        /// 每次批量化最大处理记录数量值
        /// </summary>
        public int Other_UseDownspeedingVAL { get => _other_UseDownspeedingVAL; set => _other_UseDownspeedingVAL = value; }
        /// <summary>
        /// 同步端判断依据使用时间戳类型字段
        /// </summary>
        public bool Other_UseXLock { get => _other_UseXLock; set => _other_UseXLock = value; }
        /// <summary>
        /// 同步判断时间戳起始值
        /// </summary>
        public string Other_UseXLockVAL { get => _other_UseXLockVAL; set => _other_UseXLockVAL = value; }
        /// <summary>
        /// 使用时区转换避免时间戳类型数据不同步
        /// </summary>
        public bool Other_mysql_Use_TimeZone { get => _other_mysql_Use_TimeZone; set => _other_mysql_Use_TimeZone = value; }
        /// <summary>
        /// 同步失败自动重试
        /// </summary>
        public bool Other_RetryIfFailed { get => _other_retryIfFailed; set => _other_retryIfFailed = value; }
        /// <summary>
        /// 同步失败自动重试的次数
        /// </summary>
        public int Other_RetryIfFailedCount { get => _other_retryIfFailedCount; set => _other_retryIfFailedCount = value; }
        /// <summary>
        /// 回收未使用内存
        /// </summary>
        public bool Other_RecycleMemory { get => _other_RecycleMemory; set => _other_RecycleMemory = value; }
        /// <summary>
        /// 开启流程管理自动同步的旧版数据对象为增量模式
        /// </summary>
        public bool Component_UseAutoIncrement { get => _component_UseAutoIncrement; set => _component_UseAutoIncrement = value; }
        /// <summary>
        /// 源端同步请求执行的SQL语句(开始)
        /// </summary>
        public string Event_InvokeSqlBeforeExec_Source { get => _event_InvokeSqlBeforeExec_Source; set => _event_InvokeSqlBeforeExec_Source = value; }
        /// <summary>
        /// 目标端同步请求执行的SQL语句(开始)
        /// </summary>
        public string Event_InvokeSqlBeforeExec_Dest { get => _event_InvokeSqlBeforeExec_Dest; set => _event_InvokeSqlBeforeExec_Dest = value; }
        /// <summary>
        /// 源端同步请求执行的SQL语句(完成)
        /// </summary>
        public string Event_InvokeSqlAfterSucc_Source { get => _event_InvokeSqlAfterSucc_Source; set => _event_InvokeSqlAfterSucc_Source = value; }
        /// <summary>
        /// 目标端同步请求执行的SQL语句(完成)
        /// </summary>
        public string Event_InvokeSqlAfterSucc_Dest { get => _event_InvokeSqlAfterSucc_Dest; set => _event_InvokeSqlAfterSucc_Dest = value; }
        /// <summary>
        /// 同步完毕后自动开始执行指定的其他流程
        /// </summary>
        public string Run_RunOtherProjectWhenSync_Succ { get => _run_RunOtherProjectWhenSync_Succ; set => _run_RunOtherProjectWhenSync_Succ = value; }
        /// <summary>
        /// 自动将Latin1字符集兼容处理为UTF8
        /// </summary>
        public string Other_AutoChangeLatin1Charset { get => _other_AutoChangeLatin1Charset; set => _other_AutoChangeLatin1Charset = value; }
        /// <summary>
        /// 源端为异构的小规模微型库(SQLServer<=>MySQL)
        /// </summary>
        public bool Scenario_ForRemixedSource { get => _scenario_ForRemixedSource; set => _scenario_ForRemixedSource = value; }
        /// <summary>
        /// EXCHANGE模式-批量写入,强制截断目标库表
        /// </summary>
        public bool Scenario_ModeEXCHW1 { get => _scenario_modeEXCHW1; set => _scenario_modeEXCHW1 = value; }
        /// <summary>
        /// EXCHANGE模式-残留数据比较式写入
        /// </summary>
        public bool Scenario_ModeEXCHR1 { get => _scenario_modeEXCHR1; set => _scenario_modeEXCHR1 = value; }
        /// <summary>
        /// BULK模式-仅批量写入,且目标库表为空,且不允许目标端额外添加数据
        /// </summary>
        public bool Scenario_ForBulkDB { get => _scenario_ForBulkDB; set => _scenario_ForBulkDB = value; }
        /// <summary>
        /// 删除事务(修改/删除/新增)统一处理数据(代码中已处理,只镜像存在)
        /// </summary>
        public bool Scenario_NoTransForOT { get => _scenario_NoTransForOT; set => _scenario_NoTransForOT = value; }

    }
}
