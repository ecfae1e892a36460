/*
 * Log event codes for administrator actions. The obsolete results and EXCEPTION take 0 to 4, and
 * login and logout sit at 10001 and 10002.
 */
using System;

namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    public enum AdminLogID
    {
        [Obsolete()]
        SUCC,
        [Obsolete()]
        FAIL,
        [Obsolete()]
        CANCELLED,
        [Obsolete()]
        NOT_IMPL,
        EXCEPTION,

        ADMIN_USER_LOGIN = 10001,
        ADMIN_USER_LOGOUT = 10002,
    }
}
