/*
 * Defines the result codes and result objects for sync connection tests and sync operations. Every
 * enum keeps 0 to 4 for the common outcomes and puts specific failures at 30001 or above.
 * SyncConnectResult turns its code and arguments into text. OperationResult carries a payload, or,
 * when built from an exception, the EXCEPTION code with that message.
 */
using System;
using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.SyncNavigator.SyncLib.Entity
{
    public enum SyncConnectResultCode
    {
        SUCC = 0,
        FAIL = 1,
        CANCELLED = 2,
        NOT_IMPL = 3,
        EXCEPTION = 4,
        SYNCER_CHECK_CONN_LOGIN_FAIL = 30001,
        SYNCER_CHECK_CONN_IMPL_UNSUPPORT = 30002,
        SYNCC_CONN_STRING_MATCH_FAIL = 30003,
    }

    public enum SyncMethodResultCode
    {
        SUCC = 0,
        FAIL = 1,
        CANCELLED = 2,
        NOT_IMPL = 3,
        EXCEPTION = 4,
        CHECK_CONN_FAIL = 31001,
    }

    public enum OperationResultCode
    {
        SUCC = 0,
        FAIL = 1,
        CANCELLED = 2,
        NOT_IMPL = 3,
        EXCEPTION = 4,
        CHECK_CONN_FAIL = 31001,
        SutiableSyncerNotFound = 31002,
    }

    /// <summary>
    /// 连接测试结果
    /// </summary>
    [Serializable]
    public class SyncConnectResult : CommResult<SyncConnectResultCode>
    {
        public SyncConnectResult(SyncConnectResultCode code)
            : base(code, null)
        {
        }

        public SyncConnectResult(SyncConnectResultCode code, string[] args)
            : base(code, args)
        {
        }

        /// <summary>
        /// With no arguments the text is only the code name, e.g. "FAIL". With args {"host",
        /// "denied"} it is "SYNCER_CHECK_CONN_LOGIN_FAIL: host denied".
        /// </summary>
        public override string ParseMessage()
        {
            string[] args = this.MessageArgs;
            return args == null || args.Length == 0 ? this.Code.ToString() : this.Code + ": " + string.Join(" ", args);
        }
    }

    /// <summary>
    /// 操作结果: a code, the data and, after an exception, its message.
    /// </summary>
    [Serializable]
    public class OperationResult<T> : CommResult<OperationResultCode>
    {
        private T _data;
        private string _exceptionMessage;

        public OperationResult(OperationResultCode code, T data)
            : base(code, null)
        {
            _data = data;
        }

        /// <summary>
        /// Data stays default(T). The message is kept twice: raw as the only message argument, and
        /// with the type name in front in ExceptionMessage, e.g. "TimeoutException: ...".
        /// </summary>
        public OperationResult(Exception ex)
            : base(OperationResultCode.EXCEPTION, new string[] { ex.Message })
        {
            _exceptionMessage = ex.GetType().Name + ": " + ex.Message;
        }

        public T Data { get { return _data; } set { _data = value; } }

        public string ExceptionMessage { get { return _exceptionMessage; } set { _exceptionMessage = value; } }

        /// <summary>
        /// Gives a result whose Data is default(T), for outcomes that have nothing to return.
        /// </summary>
        public static OperationResult<T> CreateResult(OperationResultCode code, string[] args)
        {
            OperationResult<T> result = new OperationResult<T>(code, default(T));
            result.MessageArgs = args;
            return result;
        }
    }
}
