/*
 * Codes and result object for opening a database connection. Codes 0 to 4 repeat the shared result
 * codes, and connection-specific codes start at 11001.
 */
using System;
using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.DataConnector.Entity
{
    public enum DBConnectResultCode
    {
        SUCC = 0,
        FAIL = 1,
        CANCELLED = 2,
        NOT_IMPL = 3,
        EXCEPTION = 4,
        CONNECTOR_NOT_FOUND = 11001,
        CONNECTOR_NOT_SUPPORT = 11002,
        CONNECT_FAIL = 11003,
        LOGIN_FAIL = 11004,
        DATABASE_NOT_EXIST = 11005,
        TIMEOUT = 11006,
    }

    /// <summary>
    /// 数据库连接结果; the args carry the driver's message.
    /// </summary>
    [Serializable]
    public class DBConnectResult : CommResult<DBConnectResultCode>
    {
        public DBConnectResult(DBConnectResultCode code)
            : base(code, null)
        {
        }

        public DBConnectResult(DBConnectResultCode code, string[] args)
            : base(code, args)
        {
        }

        public override string ParseMessage()
        {
            string[] args = this.MessageArgs;
            // Gives the enum name, then the args joined by spaces. For example, LOGIN_FAIL with
            // {"denied","sa"} gives "LOGIN_FAIL: denied sa", and null or empty args give just
            // "LOGIN_FAIL".
            return args == null || args.Length == 0 ? this.Code.ToString() : this.Code + ": " + string.Join(" ", args);
        }
    }
}
