/*
 * Base result type that pairs a code of any type T with message arguments, and turns the shared
 * codes 0 to 4 into texts read from the resCommResult resources for the current resource culture.
 */
using System;

namespace TorlaLia.CommLibrary.Entity
{
    /// <summary>
    /// 返回结果基础类: a code and the arguments of its message.
    /// </summary>
    [Serializable]
    public abstract class CommResult<T>
    {
        private T _code;
        private string[] _messageArgs;

        protected CommResult()
        {
        }

        protected CommResult(T code, string[] args)
        {
            _code = code;
            _messageArgs = args;
        }

        public T Code { get { return _code; } set { _code = value; } }

        public string[] MessageArgs { get { return _messageArgs; } set { _messageArgs = value; } }

        /// <summary>
        /// 依 Code 解析訊息
        /// </summary>
        public virtual string ParseMessage()
        {
            // Convert.ToInt32 takes the enum's underlying number; for example,
            // DBConnectResultCode.TIMEOUT becomes 11006. A T that cannot convert to int throws
            // here.
            return ParseDefMessage(Convert.ToInt32(_code), _messageArgs);
        }

        /// <summary>
        /// 解析通用结果码(0-4)的訊息; any other code is formatted as unknown.
        /// </summary>
        public static string ParseDefMessage(int code, string[] args)
        {
            // Only codes 0 to 4 have fixed texts. A code such as 11006 goes to default and is
            // passed as the first format argument of the UNKNOWN text, and args are not used.
            switch (code)
            {
                case 0: return resCommResult.SUCC;
                case 1: return resCommResult.FAIL;
                case 2: return resCommResult.CANCELLED;
                case 3: return resCommResult.NOT_IMPL;
                case 4: return resCommResult.EXCEPTION;
                default: return string.Format(resCommResult.UNKNOWN, code);
            }
        }
    }
}
