/*
 * Numeric identifiers for system log entries, grouped by range. Values 0 to 4 match the shared
 * result codes, 10xxx covers service start, stop, init and licence, 201xx data reading and
 * writing, and 202xx service notices.
 */
using System;

namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    public enum SystemLogID
    {
        /// <summary>
        /// These take the implicit values 0 to 4, in the same order as the shared result codes.
        /// </summary>
        SUCC,
        FAIL,
        CANCELLED,
        NOT_IMPL,
        EXCEPTION,

        SERVICE_START_FAIL = 10001,
        SERVICE_START_FAIL_MODULE = 10002,
        SERVICE_SINGLE_ONLY = 10003,
        SERVICE_STARTING = 10010,
        SERVICE_STARED = 10011,
        SERVICE_STOPING = 10012,
        SERVICE_STOPED = 10013,
        SERVICE_INIT_FAIL = 10021,
        SERVICE_INIT_FAIL_MODULE = 10022,
        SERVICE_LICENSE_IS_EXPIRED_DBSYNC = 10101,
        SERVICE_START_FAIL_CLIENTSERVICE_PORT = 10401,

        SERVICE_DATA_READ_FAIL = 20101,
        SERVICE_DATA_READ_FORMAT_FAIL = 20102,
        SERVICE_DATA_READ_RULE_TRUNCATED = 20103,
        SERVICE_DATA_WRITE_FAIL = 20112,
        SERVICE_DATA_WRITE_FORMAT_FAIL = 20113,

        SERVICE_PLAN_RESTART = 20201,
        SERVICE_WILL_EXPIRE_DBSYNC = 20202,
        START_CUSTOMIZED_SERVICE = 20203,
        SERVICE_SECURITY_PASSWORD_FAIL = 20204,

        /// <summary>
        /// Base of the ids of the modules started beside the service (base + n); no text of its own.
        /// </summary>
        S_ItemIDBase = 30000,
    }
}
