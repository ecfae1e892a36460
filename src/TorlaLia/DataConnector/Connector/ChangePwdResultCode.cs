/*
 * Outcome codes of a password change, with SUCC as 0.
 */
namespace TorlaLia.DataConnector.Connector
{
    public enum ChangePwdResultCode
    {
        SUCC = 0,
        OLD_PWD_WRONG,
        NEW_PWD_INVALID,
        NOT_SUPPORT,
        FAIL,
    }
}
