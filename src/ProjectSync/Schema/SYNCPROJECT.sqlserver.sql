-- Sync projects queued in a database (READ_PROJECT_FROM_DB_TYPE = SQLServer, the default).
-- UserContent holds the project's XML; OwnerID 1 queues it, the service sets 0 (taken) or -1 (broken).
-- Further columns named [Ext/<path>] mirror the node <path> under the XML's root element.
CREATE TABLE SYNCPROJECT (
    UID BIGINT NOT NULL PRIMARY KEY,
    OwnerID BIGINT NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    UserContent NVARCHAR(MAX) NOT NULL
);
