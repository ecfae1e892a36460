namespace TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resDBSyncProjectStateMessageCode {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resDBSyncProjectStateMessageCode() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity.resDBSyncProjectStateMessageCode", typeof(resDBSyncProjectStateMessageCode).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            set {
                resourceCulture = value;
            }
        }
        
        internal static string NAME_DEST {
            get {
                return ResourceManager.GetString("NAME_DEST", resourceCulture);
            }
        }
        
        internal static string NAME_SOURCE {
            get {
                return ResourceManager.GetString("NAME_SOURCE", resourceCulture);
            }
        }
        
        internal static string NAME_UNKNOWN {
            get {
                return ResourceManager.GetString("NAME_UNKNOWN", resourceCulture);
            }
        }
        
        internal static string SYC_ITEM_FAIL_TO_SET_TIMEZONE {
            get {
                return ResourceManager.GetString("SYC_ITEM_FAIL_TO_SET_TIMEZONE", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_EVENT_AFTER_SUCC_FAIL {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_EVENT_AFTER_SUCC_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_EVENT_AFTER_SUCC_ING {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_EVENT_AFTER_SUCC_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_EVENT_BEFORE_EXEC_FAIL {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_EVENT_BEFORE_EXEC_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_EVENT_BEFORE_EXEC_ING {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_EVENT_BEFORE_EXEC_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_SEND_NOTIFY_ERROR {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_SEND_NOTIFY_ERROR", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_SEND_NOTIFY_ING {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_SEND_NOTIFY_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_WAIT_FOR_XLOCK {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_WAIT_FOR_XLOCK", resourceCulture);
            }
        }
        
        internal static string SYNC_GLOBAL_WAIT_USE_RETRY {
            get {
                return ResourceManager.GetString("SYNC_GLOBAL_WAIT_USE_RETRY", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_CONNECTING {
            get {
                return ResourceManager.GetString("SYNC_INIT_CONNECTING", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CALC_INT_VALS_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CALC_INT_VALS_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CHECK_SOURCE_CRE_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CHECK_SOURCE_CRE_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CHECK_SOURCE_CRE_ING {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CHECK_SOURCE_CRE_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CHECK_SOURCE_ID_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CHECK_SOURCE_ID_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CHECK_TABLE_STRUCT_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CHECK_TABLE_STRUCT_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CHECK_TABLE_STRUCT_ING {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CHECK_TABLE_STRUCT_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CHECK_WHERE_CONDS_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CHECK_WHERE_CONDS_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CLEAN_BEYOND_DATA_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CLEAN_BEYOND_DATA_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CLEAN_BEYOND_DATA_ING {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CLEAN_BEYOND_DATA_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CLENA_CLEAN_REDUNDANCE {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CLENA_CLEAN_REDUNDANCE", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CLENA_CLEAN_REDUNDANCE_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CLENA_CLEAN_REDUNDANCE_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CREATE_MASK_FIELD {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CREATE_MASK_FIELD", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CREATE_MASK_FIELD_DUP {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CREATE_MASK_FIELD_DUP", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CREATE_MASK_ING {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CREATE_MASK_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CREATE_NEW_TABLE_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CREATE_NEW_TABLE_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CREATE_NEW_TABLE_ING {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CREATE_NEW_TABLE_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CREATE_PK_FIELD {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CREATE_PK_FIELD", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_CREATE_PK_ING {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_CREATE_PK_ING", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_DEST_TABLE_NOT_EXISTS {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_DEST_TABLE_NOT_EXISTS", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_FAIL_CONN_ADDR {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_FAIL_CONN_ADDR", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_FAIL_CONN_VERSION {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_FAIL_CONN_VERSION", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_FAIL_CONVERT_TO_DEST_ANYSTRUCT {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_FAIL_CONVERT_TO_DEST_ANYSTRUCT", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_FAIL_CONVERT_TO_DEST_STRUCT {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_FAIL_CONVERT_TO_DEST_STRUCT", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_FAIL_LOAD_STRUCT {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_FAIL_LOAD_STRUCT", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_OPTIMIZE_TABLE_STRUCT {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_OPTIMIZE_TABLE_STRUCT", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_OPTIMIZE_TABLE_STRUCT_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_OPTIMIZE_TABLE_STRUCT_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_OPTIMIZE_TABLE_STRUCT_FAIL_MASK_DUP {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_OPTIMIZE_TABLE_STRUCT_FAIL_MASK_DUP", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_RENAME_NEW_COLUMN_FAIL {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_RENAME_NEW_COLUMN_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_ITEM_SPECIAL_MASK_NOT_COMP {
            get {
                return ResourceManager.GetString("SYNC_INIT_ITEM_SPECIAL_MASK_NOT_COMP", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_MAIN_FAIL_CONN_DATABASE {
            get {
                return ResourceManager.GetString("SYNC_INIT_MAIN_FAIL_CONN_DATABASE", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_MAIN_FAIL_CONN_VERSION {
            get {
                return ResourceManager.GetString("SYNC_INIT_MAIN_FAIL_CONN_VERSION", resourceCulture);
            }
        }
        
        internal static string SYNC_INIT_MAIN_FAIL_SYNCER_NOT_FOUND {
            get {
                return ResourceManager.GetString("SYNC_INIT_MAIN_FAIL_SYNCER_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_CUSTOM_CONVERT_FAIL {
            get {
                return ResourceManager.GetString("SYNC_ITEM_CUSTOM_CONVERT_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_INIT {
            get {
                return ResourceManager.GetString("SYNC_ITEM_INIT", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_FAIL {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_DEL_BEYOND_DATA_FAIL {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_DEL_BEYOND_DATA_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_FAIL_CREATE_SELECTOR {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_FAIL_CREATE_SELECTOR", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_FAIL_NEED_PRIMARY_KEYS {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_FAIL_NEED_PRIMARY_KEYS", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_FAIL_NOT_DEST_ANY_FIELD {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_FAIL_NOT_DEST_ANY_FIELD", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_FETCH_MASK_FAIL {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_FETCH_MASK_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_FETCH_REAL_FAIL {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_FETCH_REAL_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_WRITE_FAIL {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_WRITE_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_WRITE_FAIL_CHECK {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_WRITE_FAIL_CHECK", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_WRITE_FAIL_STRUCT {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_WRITE_FAIL_STRUCT", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_START_SYNC_WRITE_FAIL_TRUNCATE {
            get {
                return ResourceManager.GetString("SYNC_ITEM_START_SYNC_WRITE_FAIL_TRUNCATE", resourceCulture);
            }
        }
        
        internal static string SYNC_ITEM_STOP_SUCC {
            get {
                return ResourceManager.GetString("SYNC_ITEM_STOP_SUCC", resourceCulture);
            }
        }
        
        internal static string SYNC_START {
            get {
                return ResourceManager.GetString("SYNC_START", resourceCulture);
            }
        }
        
        internal static string SYNC_STOP_ABORTED {
            get {
                return ResourceManager.GetString("SYNC_STOP_ABORTED", resourceCulture);
            }
        }
        
        internal static string SYNC_STOP_ABORTED_DBCONN_ABORT {
            get {
                return ResourceManager.GetString("SYNC_STOP_ABORTED_DBCONN_ABORT", resourceCulture);
            }
        }
        
        internal static string SYNC_STOP_EXCEPTION {
            get {
                return ResourceManager.GetString("SYNC_STOP_EXCEPTION", resourceCulture);
            }
        }
        
        internal static string SYNC_STOP_FAIL {
            get {
                return ResourceManager.GetString("SYNC_STOP_FAIL", resourceCulture);
            }
        }
        
        internal static string SYNC_STOP_SUCC {
            get {
                return ResourceManager.GetString("SYNC_STOP_SUCC", resourceCulture);
            }
        }
        
        internal static string SYNC_STOP_SUCC_BUT_CONT {
            get {
                return ResourceManager.GetString("SYNC_STOP_SUCC_BUT_CONT", resourceCulture);
            }
        }
        
        internal static string SYNC_USING_TEST_MODE {
            get {
                return ResourceManager.GetString("SYNC_USING_TEST_MODE", resourceCulture);
            }
        }
        
        internal static string SYSTEM_OUT_OF_MEMORY {
            get {
                return ResourceManager.GetString("SYSTEM_OUT_OF_MEMORY", resourceCulture);
            }
        }
    }
}
