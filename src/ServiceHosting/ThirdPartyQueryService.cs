/*
 * Answers third-party callers. Each DBSYNC_ query first runs IsValid, then reads from the
 * ProjectInfoMapper or SyncProjectTask singleton. A failed check returns a fixed value that
 * depends on the method: 0, -1, false or null. Because IsValid logs an alert on every failure,
 * each rejected call leaves a log entry naming the id that was given. Test needs no credentials,
 * and Connect only reports the check.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using App.Models;
using LogMessageMapping;
using ns69;
using ns73;
using SyncNavigator.ProjectSync;
using ThirdPartyQuery;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;

namespace ServiceHosting
{
    /// <summary>
    /// The service for third-party programs. Every DBSYNC_ call but MakeProjectPwd first checks the caller's id and
    /// password against THIRDPARTY_QUERY_VALID_ID and THIRDPARTY_QUERY_VALID_PWD (the latter as DBSYNC_MakeProjectPwd makes it).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ThirdPartyQueryService : IThirdPartyQuery
    {
        public int Test()
        {
            return 1;
        }

        public int Connect(string validID, string validPwd, string messageVersion)
        {
            // 0 means the credentials are accepted and 1 means they are rejected.
            return IsValid(validID, validPwd) ? 0 : 1;
        }

        private bool IsValid(string validID, string validPwd)
        {
            string id = ConfigurationManager.AppSettings["THIRDPARTY_QUERY_VALID_ID"];
            string pwd = ConfigurationManager.AppSettings["THIRDPARTY_QUERY_VALID_PWD"];
            // A missing or empty configured id rejects every caller. The caller's password is
            // hashed and compared with the configured hash; a null password is hashed as an empty
            // string.
            if (!string.IsNullOrEmpty(id) && id == validID && pwd == DBSYNC_MakeProjectPwd(validPwd ?? ""))
                return true;
            // The id as the caller sent it, which may be null, is recorded.
            LogFormatter<LogEntry>.Write(LogEntryFactory.Create(LogType.Alert, SystemLogID.SERVICE_SECURITY_PASSWORD_FAIL, 1L, new string[] { validID }));
            return false;
        }

        /// <summary>
        /// The stored form of a password: Base64 of its SHA-256.
        /// </summary>
        public string DBSYNC_MakeProjectPwd(string input)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // A null input is hashed as an empty string. The 32-byte SHA-256 digest always
                // encodes to 44 Base64 characters.
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(input ?? "")));
            }
        }

        public long DBSYNC_FindUIDByName(string validID, string validPwd, string projectName)
        {
            // 0 is returned both for failed credentials and for whatever the lookup yields.
            return IsValid(validID, validPwd) ? ProgressHub<ProjectInfoMapper>.Instance.method_27(projectName) : 0;
        }

        public long DBSYNC_FindUIDByGUID(string validID, string validPwd, string guid)
        {
            if (!IsValid(validID, validPwd) || string.IsNullOrEmpty(guid))
                return 0;
            // Every project is loaded and scanned; the == comparison is ordinal and
            // case-sensitive, so "ABC" does not match "abc".
            DBSyncProjectInfo found = ProgressHub<ProjectInfoMapper>.Instance.Select().Items.Find(info => info.GUID == guid);
            return found == null ? 0 : found.Id;
        }

        public bool DBSYNC_IsProjectRunning(string validID, string validPwd, long uid)
        {
            return IsValid(validID, validPwd) && ProgressHub<SyncProjectTask>.Instance.IsTaskInPool(uid);
        }

        public int DBSYNC_StartProject(string validID, string validPwd, long uid)
        {
            // -1 means the credentials failed; any other value is the TryStartTask result code as
            // an int.
            return IsValid(validID, validPwd) ? (int)ProgressHub<SyncProjectTask>.Instance.TryStartTask(uid) : -1;
        }

        public int DBSYNC_StopProject(string validID, string validPwd, long uid)
        {
            // -1 means the credentials failed; any other value is the GetStartResult code for uid.
            return IsValid(validID, validPwd) ? (int)ProgressHub<SyncProjectTask>.Instance.GetStartResult(uid) : -1;
        }

        public bool DBSYNC_SetProjectEnabled(string validID, string validPwd, long uid, int enable)
        {
            if (!IsValid(validID, validPwd))
                return false;
            DBSyncProjectInfo info = ProgressHub<ProjectInfoMapper>.Instance.Select(uid);
            if (info == null)
                return false;
            // Any nonzero value enables the project, so 2 also gives true; the updated info is
            // then passed to RemoveTask.
            info.IsUsed = enable != 0;
            return ProgressHub<SyncProjectTask>.Instance.RemoveTask(uid, info);
        }

        public float DBSYNC_GetProjectProgress(string validID, string validPwd, long uid)
        {
            DBSyncProjectState state = IsValid(validID, validPwd) ? ProgressHub<SyncProjectTask>.Instance.GetProjectState(uid) : null;
            // -1 covers both failed credentials and a project with no state.
            return state == null ? -1 : state.TransedProgress;
        }

        public int DBSYNC_GetProjectState(string validID, string validPwd, long uid)
        {
            DBSyncProjectState state = IsValid(validID, validPwd) ? ProgressHub<SyncProjectTask>.Instance.GetProjectState(uid) : null;
            return state == null ? -1 : (int)state.State;
        }

        public string DBSYNC_GetProjectMessage(string validID, string validPwd, long uid)
        {
            DBSyncProjectState state = IsValid(validID, validPwd) ? ProgressHub<SyncProjectTask>.Instance.GetProjectState(uid) : null;
            // A MessageCode of 0 yields null, just as failed credentials do.
            if (state == null || state.MessageCode == 0)
                return null;
            // The resource key is the enum member's name; a code with no member gives its digits
            // as the key, and GetString returns null for a key it lacks.
            string text = resDBSyncProjectStateMessageCode.ResourceManager.GetString(((DBSyncProjectStateMessageCode)state.MessageCode).ToString());
            if (text == null || state.MessageArgs == null || state.MessageArgs.Length == 0)
                return text;
            // Text is formatted only when arguments exist, so with no arguments any placeholders
            // come back as written.
            return string.Format(text, state.MessageArgs);
        }

        /// <summary>
        /// A db-sync log message from its event id and its arguments, separated by '|'.
        /// </summary>
        public string DBSYNC_ParseDBLogMessage(string validID, string validPwd, long code, string args)
        {
            if (!IsValid(validID, validPwd))
                return null;
            LogInfo logInfo = new LogInfo();
            logInfo.EventID = (int)code;
            // For example, "a||b" splits into "a", "", "b", while null or "" gives an empty array.
            logInfo.Datas = string.IsNullOrEmpty(args) ? new string[0] : args.Split('|');
            // The message is formatted as a DBSync log entry, with the arguments from args.
            return LogPresentation.FormatMessage(logInfo, ServerLogType.DBSyncLog);
        }
    }
}
