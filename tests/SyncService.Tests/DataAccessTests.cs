/*
 * Runs the MySQL connector against a scratch database on a MariaDB server, and checks the SQL
 * Server connector's text builders without any server. Each test instance opens the shared
 * connector conn with no current database. Through it, one batch creates a uniquely named database
 * holding parent table p, table t and view v over t; Dispose drops that database. Tests that need
 * a session bound to the database open a second connector through Connect. RunInTransaction
 * repeats the worker's transaction steps on that second connector so the transaction test can roll
 * back or commit an insert.
 */
using System;
using System.Data;
using System.Linq;
using App.DataAccess;
using App.SchemaSync;
using MySqlConnector;
using ns27;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;
using TorlaLia.DataConnector.Entity;
using TorlaLia.DataConnector.Entity.ConnectionComplex;
using Xunit;

namespace SyncService.Tests
{
    /// <summary>
    /// The connectors, schema readers and DDL builders against MariaDB (SYNC_TEST_MYSQL) and,
    /// for SQL Server, on the SQL text they build.
    /// </summary>
    public class DataAccessTests : IDisposable
    {
        /// <summary>
        /// Host, port, user and password come from SYNC_TEST_MYSQL when it is set, otherwise from
        /// the local default; Server and Connect read them from this builder.
        /// </summary>
        private readonly MySqlConnectionStringBuilder env = new MySqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("SYNC_TEST_MYSQL") ?? "Server=127.0.0.1;Port=3307;User ID=sync;Password=syncpw");
        /// <summary>
        /// Twelve hex characters of a new GUID give each test instance its own database name, so
        /// instances don't share tables.
        /// </summary>
        private readonly string db = "da_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly IDatabaseConnector conn = DataProviderFactory.CreateConnector("MySql", null);

        /// <summary>
        /// AUTO_INCREMENT=5 makes the three inserted rows ids 5, 6 and 7 (names a, b, c). Later
        /// asserts rely on this: the next value is 8, and id 6 is 'b'. The batch qualifies every
        /// name with the catalog because conn has no current database.
        /// </summary>
        public DataAccessTests()
        {
            // conn stays connected without a database: the reads below name the catalog.
            Assert.Equal(DBConnectResultCode.SUCC, Connect(conn, null).Code);
            conn.ExecuteNonQuery(string.Format("CREATE DATABASE `{0}`; CREATE TABLE `{0}`.p (id INT PRIMARY KEY);"
                + "CREATE TABLE `{0}`.t (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL, price DECIMAL(10,2) NULL,"
                + " qty INT UNSIGNED NULL, note LONGTEXT, pid INT NULL, CONSTRAINT fk_p FOREIGN KEY (pid) REFERENCES `{0}`.p(id)) AUTO_INCREMENT=5;"
                + "CREATE INDEX ix_name ON `{0}`.t (name); CREATE VIEW `{0}`.v AS SELECT id FROM `{0}`.t;"
                + "INSERT INTO `{0}`.t (name) VALUES ('a'),('b'),('c');", db));
        }

        /// <summary>
        /// The drop goes through conn before conn is disposed. IF EXISTS keeps Dispose from
        /// throwing when the constructor failed before the database was made.
        /// </summary>
        public void Dispose()
        {
            conn.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + db + "`");
            conn.Dispose();
        }

        /// <summary>
        /// The host:port form that ConnectWithCredentials and the sync address take as the server.
        /// </summary>
        private string Server { get { return env.Server + ":" + env.Port; } }

        /// <summary>
        /// A null password falls back to the environment's, so callers only pass one to force a
        /// failure. A null database leaves the session without a current catalog, while a name
        /// binds it. The first ConnectionOptions argument is the timeout; the SQL Server case later
        /// reads 15 back as Connect Timeout.
        /// </summary>
        private DBConnectResult Connect(IDatabaseConnector c, string database, string password = null)
        {
            return c.ConnectWithCredentials(Server, database, env.UserID, password ?? env.Password, new ConnectionOptions(5, null, new Connection_MySQL()));
        }

        [Fact]
        public void Connect_GivesCodesWithMessages()
        {
            using (IDatabaseConnector c = DataProviderFactory.CreateConnector(DBVersion.MySql, null))
            {
                Assert.Equal(DBConnectResultCode.SUCC, Connect(c, db).Code);
                // IsReadOnly reads true right after ConnectWithCredentials, and false once
                // IsConnected has been called, as the assert after that call shows.
                Assert.True(c.IsReadOnly);
                Assert.Equal(db, c.DatabaseName);
                // With the session zone set to +02:00, GetTimeout reports a span of two hours.
                c.ExecuteNonQuery("SET time_zone='+02:00'");
                Assert.Equal(TimeSpan.FromHours(2), c.GetTimeout()); // the session's offset from UTC
                c.IsConnected();
                Assert.False(c.IsReadOnly);

                // ConnectTo takes a whole connection string with no database and reconnects the
                // same connector; SELECT 1 proves the new session answers.
                Assert.Equal(DBConnectResultCode.SUCC, c.ConnectTo(env.ConnectionString, null).Code);
                Assert.Equal(1L, Convert.ToInt64(c.ExecuteScalar("SELECT 1")));

                // A failed login leaves IsReadOnly false. The formatted text starts with the
                // code's name followed by ": ".
                DBConnectResult wrong = Connect(c, db, "wrong-password");
                Assert.Equal(DBConnectResultCode.LOGIN_FAIL, wrong.Code);
                Assert.False(c.IsReadOnly);
                Assert.Contains("LOGIN_FAIL: ", App.Models.ConnectResultFormatter.ToStringWithRes(wrong, null, null, null));
                Assert.Equal(DBConnectResultCode.DATABASE_NOT_EXIST, Connect(c, db + "_missing").Code);

                // A name under .invalid can't resolve, so the call ends in CONNECT_FAIL within its
                // 3-second timeout, with the error text in the first message argument.
                DBConnectResult unknownHost = c.ConnectWithCredentials("unknown-host.invalid", db, env.UserID, env.Password, new ConnectionOptions(3, null, null));
                Assert.Equal(DBConnectResultCode.CONNECT_FAIL, unknownHost.Code);
                Assert.False(string.IsNullOrEmpty(unknownHost.MessageArgs[0]));

                // The MySQL connector answers TestConnection with CONNECTOR_NOT_SUPPORT and
                // GetConnectionInfo with null. Formatting a null result gives an empty string.
                Assert.Equal(DBConnectResultCode.CONNECTOR_NOT_SUPPORT, c.TestConnection(Server, db, null).Code);
                Assert.Null(c.GetConnectionInfo(Server, db, null));
                Assert.Equal("", App.Models.ConnectResultFormatter.ToStringWithRes<DBConnectResultCode>(null, null, null, null));
            }
        }

        [Fact]
        public void Session_VersionCheckUnboxesTheServerVersion()
        {
            // TryGetSession used to unbox GetServerVersion's string and always threw.
            using (DataConnector.MySql.MySqlSyncProvider provider = new DataConnector.MySql.MySqlSyncProvider())
            {
                TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress address = new TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress
                    { ConnAddress = Server, DbCatalog = db, ConnUserID = env.UserID, ConnUserPwd = env.Password };
                // The sync provider connects through a SyncAddress built from the same environment
                // values and the scratch catalog.
                Assert.Equal(TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResultCode.SUCC, provider.ConnectToAddress(address, new ConnectionOptions(5, null, null), 1).Code);
                object version;
                Assert.True(provider.TryGetSession(out version));
                Assert.Equal(DBMySqlVersion2.MYSQL_5X, version); // MariaDB counts as MySQL 5
            }
        }

        [Fact]
        public void Schema_ListsCatalogsTablesViewsAndColumnsOfAnotherCatalog()
        {
            // conn has no current database, so every read below names the catalog explicitly.
            ISchemaProvider schema = SchemaReader.Create(conn);
            Assert.Contains(db, schema.GetDatabases().Select(d => d.DatabaseName));
            Assert.True(conn.HasTable(db));
            Assert.False(conn.HasTable(db + "_missing"));

            // With the last flag true, the system catalogs mysql and information_schema list no
            // tables or views; with it false their objects are listed.
            Assert.Equal(new[] { "p", "t" }, schema.GetTables(db, null, true).Select(t => t.TableName));
            Assert.Equal(new[] { "v" }, schema.GetViews(db, null, false).Select(t => t.TableName));
            Assert.Equal(db, schema.GetTables(db, null, true)[0].TableCatalog);
            Assert.NotEmpty(schema.GetTables("mysql", null, false));
            Assert.Empty(schema.GetTables("mysql", null, true));
            Assert.NotEmpty(schema.GetViews("information_schema", null, false));
            Assert.Empty(schema.GetViews("information_schema", null, true));

            // Columns come back in table order, with base type names and no length. id's seed is
            // the table's next auto-increment value: 8, after rows 5, 6 and 7 took the values from
            // 5.
            DBColumnInfoColl cols = schema.GetColumns(db, null, "t", true, true, true);
            Assert.Equal(new[] { "id", "name", "price", "qty", "note", "pid" }, cols.Select(c => c.ColumnName));
            Assert.Equal(new[] { "int", "varchar", "decimal", "int", "longtext", "int" }, cols.Select(c => c.ColumnType));
            Assert.True(cols[0].IsPrimaryKey && !cols[0].ColumnNullable);
            Assert.Equal(8L, cols[0].AutoIncrement.SeedValue); // the table's next value
            Assert.Equal(1L, cols[0].AutoIncrement.IncrValue);
            // VARCHAR(50) reports a max length of 50; LONGTEXT reports 4294967295, MySQL's 2^32−1
            // byte limit.
            Assert.Equal(50L, cols[1].ColumnMaxLen);
            Assert.False(cols[1].ColumnNullable || cols[1].IsPrimaryKey);
            Assert.Null(cols[1].AutoIncrement);
            Assert.Equal(new int?[] { 10, 2 }, new[] { cols[2].ColumnPrecision, cols[2].ColumnScale });
            Assert.True(cols[2].ColumnNullable);
            // qty, declared INT UNSIGNED, reports IS_UNSIGNED; id, a plain INT, reports IS_SIGNED.
            Assert.Equal(DBColumnInfo.IS_UNSIGNED, cols[3].IsSigined);
            Assert.Equal(DBColumnInfo.IS_SIGNED, cols[0].IsSigined);
            Assert.Equal(4294967295L, cols[4].ColumnMaxLen);
            Assert.Equal(db, cols[0].TableCatalog);

            // Connected to the database itself, a null catalog is the current one.
            using (IDatabaseConnector c = DataProviderFactory.CreateConnector(DBVersion.MySql, null))
            {
                // Bound to the database, a null catalog resolves to it and t's 6 columns are
                // found. GetIndexes also lists fk_p, the index backing the foreign key, so the
                // test picks the one other index.
                Connect(c, db);
                Assert.Equal(6, SchemaReader.Create(c).GetColumns(null, null, "t", false, false, false).Count);
                Assert.Equal("ix_name", SchemaReader.Create(c).GetIndexes(null, null, "t", false).Single(i => i.IndexName != "fk_p").IndexName);
            }
        }

        [Fact]
        public void SqlText_FullNamesLimitedSelectsAndColumnLists()
        {
            // The SQL Server connector is never connected; everything checked for it is built
            // text.
            IDatabaseConnector ms = DataProviderFactory.CreateConnector(DBVersion.SQLServer, null);
            // Each part is bracketed, and a closing bracket inside a name is doubled: t]x becomes
            // [t]]x]. An empty schema leaves an empty slot ([cat]..[t]), and a null catalog drops
            // that part.
            Assert.Equal("[cat].[dbo].[t]]x]", ms.FormatFilter("cat", "dbo", "t]x"));
            Assert.Equal("[cat]..[t]", ms.FormatFilter("cat", "", "t"));
            Assert.Equal("[dbo].[t]", ms.FormatFilter(null, "dbo", "t"));
            // Bare names are bracketed, and names already in brackets are kept as they are.
            Assert.Equal("[a],[b]", ms.JoinValues(new[] { "a", "[b]" }));
            // BuildErrorMessage builds a SELECT from a row count, column list and table name. A
            // count of 100 gives TOP 100. uint.MaxValue cast to int is -1, which adds no TOP; null
            // columns give *.
            Assert.Equal("SELECT TOP 100 [a],[b] FROM [cat].[dbo].[t]", ms.BuildErrorMessage(100, "[a],[b]", "[cat].[dbo].[t]", null, null, null, null));
            Assert.Equal("SELECT * FROM [t]", ms.BuildErrorMessage(unchecked((int)uint.MaxValue), null, "[t]", null, null, null, null));
            // SQL Server dates use ISO form with a T and milliseconds, while MySQL's, checked
            // further down, use a space and whole seconds.
            Assert.Equal("'2024-01-31T13:45:00.000'", ms.FormatDate(new DateTime(2024, 1, 31, 13, 45, 0)));
            // With the second argument false, this builder and the MySQL one both write NOT NULL
            // even though ColumnNullable is true. A max length of -1 becomes (max).
            Assert.Equal("[Name] nvarchar(50) NULL", ns29.ColumnDefinitionBuilder.smethod_0(new DBColumnInfo { ColumnName = "Name", ColumnType = "nvarchar", ColumnMaxLen = 50, ColumnNullable = true }, true));
            Assert.Equal("[Id] int IDENTITY(1,1) NOT NULL", ns29.ColumnDefinitionBuilder.smethod_0(new DBColumnInfo { ColumnName = "Id", ColumnType = "int", ColumnNullable = true,
                AutoIncrement = new DBColumnInfo_AutoIncrement { SeedValue = 1, IncrValue = 1 } }, false));
            Assert.Equal("[Doc] varbinary(max) NULL", ns29.ColumnDefinitionBuilder.smethod_0(new DBColumnInfo { ColumnName = "Doc", ColumnType = "varbinary", ColumnMaxLen = -1, ColumnNullable = true }, true));
            // Parsing the result back shows the timeout as Connect Timeout, pooling off and an SQL
            // login rather than integrated security. The enabled extra text is appended at the end
            // as given.
            string cs = ms.CreateConnectionString("srv", "db", "u", "p", new ConnectionOptions(15, null, new Connection_SQLServer { Enabled = true, Text = "Encrypt=False" }) { Boolean_0 = false });
            var parsed = new System.Data.SqlClient.SqlConnectionStringBuilder(cs);
            Assert.Equal(new object[] { "srv", "db", "u", "p", false, 15, false }, new object[] { parsed.DataSource, parsed.InitialCatalog, parsed.UserID, parsed.Password, parsed.Pooling, parsed.ConnectTimeout, parsed.IntegratedSecurity });
            Assert.EndsWith(";Encrypt=False", cs);
            // With no credentials, GetConnectionInfo builds a string that uses integrated
            // security.
            Assert.True(new System.Data.SqlClient.SqlConnectionStringBuilder(ms.GetConnectionInfo("srv", "db", null)).IntegratedSecurity);

            // MySQL names drop the schema: only catalog and table are backquoted.
            Assert.Equal("`" + db + "`.`t`", conn.FormatFilter(db, "dbo", "t"));
            // EscapeName leaves an already quoted list alone, and doubles a backquote inside a
            // bare name.
            Assert.Equal("`a`,`b`", conn.EscapeName("`a`,`b`"));
            Assert.Equal("`x``y`", conn.EscapeName("x`y"));
            Assert.Equal("'2024-01-31 13:45:00'", conn.FormatDate(new DateTime(2024, 1, 31, 13, 45, 0)));
            // A count of 2 becomes a trailing LIMIT 2; the query returns exactly two rows and only
            // the listed columns. A count of -1 adds no LIMIT, so all three rows come back.
            string select = conn.BuildErrorMessage(2, conn.JoinValues(new[] { "id", "name" }), conn.FormatFilter(db, null, "t"), null, null, null, null);
            Assert.Equal("SELECT `id`,`name` FROM `" + db + "`.`t` LIMIT 2", select);
            DataTable rows = conn.QueryTable(select);
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(new[] { "id", "name" }, rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(3, conn.QueryTable(conn.BuildErrorMessage(-1, null, conn.FormatFilter(db, null, "t"), null, null, null, null)).Rows.Count);

            // The unsigned flag is written as "int unsigned", and enum takes its whole text from
            // ColumnTypeDisplay. The definition is then added to t and read back to prove the
            // server keeps it unsigned and NOT NULL.
            string def = ns30.ColumnDefinitionBuilder.SqlDatatypeToDbType(new DBColumnInfo { ColumnName = "Stock", ColumnType = "int", IsSigined = DBColumnInfo.IS_UNSIGNED, ColumnNullable = true }, false);
            Assert.Equal("`Stock` int unsigned NOT NULL", def);
            Assert.Equal("`Kind` enum('a','b') NULL", ns30.ColumnDefinitionBuilder.SqlDatatypeToDbType(new DBColumnInfo { ColumnName = "Kind", ColumnType = "enum", ColumnTypeDisplay = "enum('a','b')", ColumnNullable = true }, true));
            conn.ExecuteNonQuery("ALTER TABLE `" + db + "`.`t` ADD " + def);
            DBColumnInfo stock = SchemaReader.Create(conn).GetColumns(db, null, "t", false, false, false).Single(c => c.ColumnName == "Stock");
            Assert.Equal(DBColumnInfo.IS_UNSIGNED, stock.IsSigined);
            Assert.False(stock.ColumnNullable);
        }

        [Fact]
        public void Errors_MatchTheFilterMembersTheWorkerAsks()
        {
            // Each of four server errors answers true to exactly one filter member. A duplicate
            // column name answers IsConnectionLost, a duplicate index name IsDuplicate, a missing
            // parent row (pid 99) IsFatal, and NULL in the NOT NULL name column IsTimeout.
            IExceptionFilter filter = SchemaReader.smethod_1(conn);
            Exception dupColumn = Assert.ThrowsAny<Exception>(() => conn.ExecuteNonQuery("ALTER TABLE `" + db + "`.`t` ADD name INT"));
            Assert.True(filter.IsConnectionLost(dupColumn));
            Assert.False(filter.IsDuplicate(dupColumn));
            // The index reuses the name ix_name. The prefix length note(10) is given because a
            // LONGTEXT index needs one, so the only error left is the duplicate name.
            Exception dupIndex = Assert.ThrowsAny<Exception>(() => conn.ExecuteNonQuery("CREATE INDEX ix_name ON `" + db + "`.`t` (note(10))"));
            Assert.True(filter.IsDuplicate(dupIndex));
            Assert.False(filter.IsConnectionLost(dupIndex));
            Exception foreign = Assert.ThrowsAny<Exception>(() => conn.ExecuteNonQuery("INSERT INTO `" + db + "`.`t` (name, pid) VALUES ('x', 99)"));
            Assert.True(filter.IsFatal(foreign));
            Assert.False(filter.IsTimeout(foreign));
            Exception notNull = Assert.ThrowsAny<Exception>(() => conn.ExecuteNonQuery("INSERT INTO `" + db + "`.`t` (name) VALUES (NULL)"));
            Assert.True(filter.IsTimeout(notNull));
            Assert.False(filter.IsFatal(notNull));
        }

        [Fact]
        public void Transactions_CommandsCarryTheTransactionAndBindParameters()
        {
            using (IDatabaseConnector c = DataProviderFactory.CreateConnector(DBVersion.MySql, null))
            {
                Connect(c, db);
                // The rollback run must come first: it leaves 3 rows, so the commit run's
                // in-transaction count of 4 holds and the table ends with 4.
                RunInTransaction(c, rollback: true);
                Assert.Equal(3L, Convert.ToInt64(c.ExecuteScalar("SELECT COUNT(*) FROM t")));
                RunInTransaction(c, rollback: false);
                Assert.Equal(4L, Convert.ToInt64(c.ExecuteScalar("SELECT COUNT(*) FROM t")));

                // The dialect's placeholders: ?PS_n added with null values and filled per row.
                QueryCommand select = c.CreateCommand("SELECT name FROM t WHERE id=?PS_0 AND name<>?PS_1", false);
                select.AddParameter("?PS_0", null);
                select.AddParameter("?PS_1", null);
                select.DbCommand_0.Parameters[0].Value = 6;
                select.DbCommand_0.Parameters[1].Value = "x";
                Assert.Equal("b", c.ExecuteCommandScalar(select));
                // A parameter that was added but never given a value binds as NULL, so IS NULL
                // yields 1.
                QueryCommand nulls = c.CreateCommand("SELECT ?PS_0 IS NULL", false);
                nulls.AddParameter("?PS_0", null);
                Assert.Equal(1L, Convert.ToInt64(c.ExecuteCommandScalar(nulls)));
            }
        }

        /// <summary>
        /// As the worker runs event SQL: BeginTransaction, CreateCommand, method_7,
        /// ExecuteCommandNonQuery, then commit or roll back through the command's transaction;
        /// a plain command in between runs inside the same transaction.
        /// </summary>
        private static void RunInTransaction(IDatabaseConnector c, bool rollback)
        {
            // The count of 4 is read with a plain ExecuteScalar before the transaction ends.
            // Seeing the uncommitted row proves that call runs on the same connection and
            // transaction.
            System.Data.Common.DbTransaction tran = c.BeginTransaction();
            QueryCommand insert = c.CreateCommand("INSERT INTO t (name) VALUES ('d')", false);
            insert.method_7(tran);
            Assert.Equal(1, c.ExecuteCommandNonQuery(insert));
            Assert.Equal(4L, Convert.ToInt64(c.ExecuteScalar("SELECT COUNT(*) FROM t")));
            if (rollback) insert.DbCommand_0.Transaction.Rollback();
            else insert.DbCommand_0.Transaction.Commit();
        }
    }
}
