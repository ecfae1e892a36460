/*
 * Runs the sync engine end to end against a live MySQL-compatible server and checks the SQL text
 * that the SQL Server dialect builds. Each test instance creates two new databases, a source
 * filled with sample tables and an empty target, and Dispose drops both, so each test works on its
 * own pair. A test builds a project with Project and runs it with Run.Go. It then checks the
 * worker's state objects, the rows read back through Sql and Rows, and the current day's db-sync
 * log filtered on the project id. The dialect test reaches protected SQL builders through
 * SqlServerProbe.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using App.DataAccess;
using App.SyncOptions;
using DataConnector.MySql;
using DataConnector.SqlServer;
using MySqlConnector;
using SyncEngine;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;
using TorlaLia.DataConnector.Entity.ConnectionComplex;
using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using Xunit;
using Code = TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity.DBSyncProjectStateMessageCode;

namespace SyncService.Tests
{
    /// <summary>
    /// The sync engine: the driver registry and DbSyncWorker from MariaDB to MariaDB (SYNC_TEST_MYSQL),
    /// and the SQL text of the SQL Server dialect.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// Connection settings come from SYNC_TEST_MYSQL when it is set; otherwise the fallback
        /// string points at a local server on port 3307. Address reads Server, Port, UserID and
        /// Password back from this builder.
        /// </summary>
        private readonly MySqlConnectionStringBuilder env = new MySqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("SYNC_TEST_MYSQL") ?? "Server=127.0.0.1;Port=3307;User ID=sync;Password=syncpw");
        /// <summary>
        /// A 10-character slice of a new GUID makes the database names unique to each test
        /// instance: eng_s or eng_d followed by ten hex digits.
        /// </summary>
        private readonly string src = "eng_s" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly string dst = "eng_d" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public EngineTests()
        {
            // Builds the fixture in one batch. t1 mixes nullable decimal and datetime columns, and
            // t2 has a char key and an unsigned column. big gets 1500 rows from the server's
            // seq_1_to_1500 sequence table, with v = 2 × id. nokey has no primary key.
            Sql("CREATE DATABASE `{0}`; CREATE DATABASE `{1}`;"
                + "CREATE TABLE `{0}`.t1 (id INT PRIMARY KEY, name VARCHAR(50) NOT NULL, price DECIMAL(10,2) NULL, made DATETIME NULL);"
                + "INSERT INTO `{0}`.t1 VALUES (1,'one',1.50,'2020-01-02 03:04:05'),(2,'two',NULL,NULL),(3,'three',3.25,'2021-06-07 08:09:10');"
                + "CREATE TABLE `{0}`.t2 (code CHAR(3) PRIMARY KEY, qty INT UNSIGNED NOT NULL);"
                + "INSERT INTO `{0}`.t2 VALUES ('a',1),('b',2);"
                + "CREATE TABLE `{0}`.big (id INT PRIMARY KEY, v INT NOT NULL); INSERT INTO `{0}`.big SELECT seq, seq * 2 FROM `{0}`.seq_1_to_1500;"
                + "CREATE TABLE `{0}`.nokey (v INT NOT NULL); INSERT INTO `{0}`.nokey VALUES (7),(8);");
        }

        public void Dispose()
        {
            // IF EXISTS lets the drop succeed even when a database is already gone.
            Sql("DROP DATABASE IF EXISTS `{0}`; DROP DATABASE IF EXISTS `{1}`;");
        }

        /// <summary>
        /// Runs a statement batch on a new connection and returns the rows it yields. string.Format
        /// replaces {0} with the source database and {1} with the target, so a literal brace in the
        /// SQL would have to be doubled.
        /// </summary>
        private DataTable Sql(string format)
        {
            using (var conn = new MySqlConnection(env.ConnectionString + ";Allow User Variables=true"))
            {
                conn.Open();
                var table = new DataTable();
                new MySqlDataAdapter(string.Format(format, src, dst), conn).Fill(table);
                return table;
            }
        }

        private static string Rows(DataTable t)
        {
            // Flattens a table to text for exact comparison: cells are joined by commas and rows
            // by pipes, in the invariant culture. DBNull becomes an empty string, so the row 2,
            // TWO, 2.00, NULL reads 2,TWO,2.00, with a trailing comma.
            return string.Join("|", t.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))));
        }

        private SyncAddress Address(string db, string syncer = "MySQL-SYNCER", string pwd = null)
        {
            // Points at the same server as env. A null pwd falls back to the environment password.
            // db may be null for calls that take the database name as an argument, such as
            // CheckDatabaseExists.
            return new SyncAddress { SyncerName = syncer, ConnAddress = env.Server + ":" + env.Port, DbCatalog = db, ConnUserID = env.UserID, ConnUserPwd = pwd ?? env.Password, ConnectionComplex = new Connection_MySQL() };
        }

        /// <summary>
        /// Holds one project run: the project definition, the overall state, one item state per
        /// table, the token passed to the worker for cancellation, and the result. The same Run can
        /// be passed to Go more than once, as the filter test does, and then reuses its state
        /// objects.
        /// </summary>
        private sealed class Run
        {
            public DBSyncProjectInfo Info;
            public DBSyncProjectState State = new DBSyncProjectState();
            public DBSyncProjectItemStateColl Items = new DBSyncProjectItemStateColl();
            public CancellationTokenSource Cancel = new CancellationTokenSource();
            public bool Result;

            public DBSyncProjectItemState Item(int index) { return Items.Items[index]; }

            public override string ToString()
            {
                // Renders the overall code and arguments, then each item's state, code and
                // arguments. The tests pass it as the assertion message so that a failure shows
                // what the worker reported.
                return State.MessageCode + " " + string.Join(";", State.MessageArgs ?? new string[0]) + " / "
                    + string.Join(" / ", Items.Items.Select(i => i.State + " " + i.MessageCode + " " + string.Join(";", i.MessageArgs ?? new string[0])));
            }

            public Run Go()
            {
                // Runs the worker synchronously on this run's state objects. Result keeps its
                // success flag, and returning this lets a test write Project(...).Go().
                Result = new DbSyncWorker(Cancel, 1, 1, Info.Id, Info, State, Items, 0).RunWithRetry(false);
                return this;
            }
        }

        /// <summary>
        /// Seed for project ids: the current ticks cut to nine digits and multiplied by 1000, so
        /// the base depends on the start time. Interlocked.Increment in Project then gives each
        /// project its own id, and LogLines filters on that id.
        /// </summary>
        private static long projectIds = DateTime.Now.Ticks % 1000000000 * 1000;

        /// <summary>
        /// Whether the run wrote the message to the db-sync log. A failing item ends with
        /// SYNC_END_ERR_ARGS; the message of the step that failed is in the log.
        /// </summary>
        private static bool Logged(Run run, Code code)
        {
            // A log line is tab-separated; the fifth field must end with "code N", where N is the
            // numeric message code.
            return LogLines(run).Any(l => l.Split('\t')[4].EndsWith("code " + (int)code));
        }

        private static IEnumerable<string> LogLines(Run run)
        {
            // Reads the current day's log file under the application base directory. The project
            // id bounded by tabs selects this run's lines.
            string file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG", "DBSyncLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
            return System.IO.File.ReadAllLines(file).Where(l => l.Contains("\t" + run.Info.Id + "\t"));
        }

        /// <summary>
        /// Checks the failure shape shared by item errors: the run result is false, the first item
        /// is in error with SYNC_END_ERR_ARGS, and the code of the failing step appears in the log.
        /// </summary>
        private static void AssertFailed(Run run, Code code)
        {
            Assert.False(run.Result);
            Assert.Equal(SyncState.IsErr, run.Item(0).State);
            Assert.Equal((int)Code.SYNC_END_ERR_ARGS, run.Item(0).MessageCode);
            Assert.True(Logged(run, code), run.ToString());
        }

        private Run Project(params string[] tables)
        {
            var run = new Run();
            // Source and target use the same server with this test's two databases. The config and
            // item collection start empty, so each test sets only what it needs.
            run.Info = new DBSyncProjectInfo { Id = Interlocked.Increment(ref projectIds), Name = "p", SourceAddress = Address(src), DestAddress = Address(dst), ConfigInfo = new DBSyncConfigInfo(), TransContent = new DBSyncProjectItemColl() };
            for (int i = 0; i < tables.Length; i++)
            {
                // Each table becomes a project item plus an item state; Int64_0 and OwnerID both
                // get i + 10 (10, 11, ...).
                run.Info.TransContent.Add(new DBSyncProjectItem { Int64_0 = i + 10, SourceObjectName = tables[i], SourceObjectType = "TABLE", TransContent = new DBSyncProjectItemTransContent() });
                run.Items.Items.Add(new DBSyncProjectItemState { OwnerID = i + 10 });
            }
            return run;
        }

        [Fact]
        public void Registry_ServesTheClientCalls()
        {
            // The registry lists exactly two syncers. The names are sorted so that the check does
            // not depend on registration order.
            Assert.Equal(new[] { "MSSQL-SYNCER", "MySQL-SYNCER" }, SyncerRegistry.GetDbSyncerInfos().Select(i => i.Name).OrderBy(n => n).ToArray());
            Assert.Equal(2, SyncerRegistry.GetAddressValidInfos().Count);
            Assert.Equal(2, SyncerRegistry.GetAddressEncodingInfos().Count);

            Assert.Equal(SyncConnectResultCode.SUCC, SyncerRegistry.Connect(Address(src), 5).Code);
            // A wrong password is reported as a login-failure result code, not as an exception.
            Assert.Equal(SyncConnectResultCode.SYNCER_CHECK_CONN_LOGIN_FAIL, SyncerRegistry.Connect(Address(src, pwd: "wrong"), 5).Code);
            Assert.Contains(src, SyncerRegistry.GetDatabaseNames(Address(src), 5).Data);
            // The catalog is passed as an argument, so Address(null) is enough; the same name with
            // an extra x must not be found.
            Assert.True(SyncerRegistry.CheckDatabaseExists(Address(null), src, 5));
            Assert.False(SyncerRegistry.CheckDatabaseExists(Address(null), src + "x", 5));

            var tables = SyncerRegistry.GetStructInfo(Address(src), 5, true, false, src, null, true).Data;
            // The four source tables are compared after sorting by name, and this call returns no
            // view list.
            Assert.Equal(new[] { "big", "nokey", "t1", "t2" }, tables.TableInfo.Select(t => t.TableName).OrderBy(n => n).ToArray());
            Assert.Null(tables.ViewInfo);
            var columns = SyncerRegistry.GetColumnStructInfos(Address(src), 5, src, null, "t1").Data;
            // Columns keep their declared order, and id carries the primary-key flag.
            Assert.Equal(new[] { "id", "name", "price", "made" }, columns.Select(c => c.ColumnInfo.ColumnName).ToArray());
            Assert.True(columns[0].ColumnInfo.IsPrimaryKey);

            // Each entry joins the database name and the table name with the separator token. A
            // missing table reports int.MaxValue next to the 3 rows of t1, and the call as a whole
            // still succeeds.
            Assert.Equal(new long[] { 3, int.MaxValue }, SyncerRegistry.GetRecordCounts(Address(src), 5, new[] { src + "$%$$%$t1", src + "$%$$%$missing" }).Data);
            // The preview is limited to 2 rows and the columns id and name, which Rows renders as
            // 1,one|2,two.
            DataTable preview = SyncerRegistry.QueryDataTable(Address(src), 5, 2, src, null, "t1", new[] { "id", "name" }).Data;
            Assert.Equal("1,one|2,two", Rows(preview));

            var unknown = Address(src, "NO-SYNCER");
            // An unknown syncer name yields SutiableSyncerNotFound from both calls.
            Assert.Equal(OperationResultCode.SutiableSyncerNotFound, SyncerRegistry.GetDatabaseNames(unknown, 5).Code);
            Assert.Equal(OperationResultCode.SutiableSyncerNotFound, SyncerRegistry.QueryDataTable(unknown, 5, 2, src, null, "t1", null).Code);
        }

        [Fact]
        public void Worker_CopiesTablesAndKeepsThemInStep()
        {
            // The source tables have no mask column: the worker adds one (filled by a multi-statement
            // batch with user variables) and creates the target tables. The 1500 rows of big have
            // 1500 mask values and move in two windows.
            Run run = Project("t1", "t2", "big").Go();
            Assert.True(run.Result, run.ToString());
            Assert.Equal((int)Code.SYNC_STOP_SUCC, run.State.MessageCode);
            Assert.Equal(SyncState.IsSucc, run.Item(0).State);
            Assert.Equal((int)Code.SYNC_END_WITH_MATCHED_ARGS, run.Item(0).MessageCode);
            Assert.Equal(new[] { "3", "0", "0" }, run.Item(0).MessageArgs.Skip(1).Take(3).ToArray());
            Assert.Equal(3, run.Item(0).AddCount);
            Assert.Equal(2, run.Item(1).AddCount);
            // TotalTransedCount adds up all items: 3 rows of t1 + 2 of t2 + 1500 of big = 1505.
            Assert.Equal(1505, run.State.TotalTransedCount);
            // v = 2 × id over ids 1 to 1500 sums to 1500 × 1501 = 2251500, so the count and the
            // sum together show that every row arrived exactly once.
            Assert.Equal("1500,2251500", Rows(Sql("SELECT COUNT(*), SUM(v) FROM `{1}`.big")));
            const string t1 = "SELECT id,name,price,made FROM `{0}`.t1 ORDER BY id";
            // Comparing the rendered rows of source and target checks the values, nulls and
            // datetimes included, not just the counts.
            Assert.Equal(Rows(Sql(t1)), Rows(Sql(t1.Replace("{0}", "{1}"))));
            Assert.Equal("a,1|b,2", Rows(Sql("SELECT code,qty FROM `{1}`.t2 ORDER BY code")));

            // Lets more than one second pass, so the edits below fall in a later second than the
            // first copy.
            Thread.Sleep(1100);
            // Inserts row 4, updates row 2 and deletes row 1 in t1, and changes one row of t2; the
            // next project covers only t1 and t2.
            Sql("INSERT INTO `{0}`.t1 (id,name,price,made) VALUES (4,'four',4,NULL); UPDATE `{0}`.t1 SET name='TWO', price=2 WHERE id=2; DELETE FROM `{0}`.t1 WHERE id=1;"
                + "UPDATE `{0}`.t2 SET qty=5 WHERE code='a';");
            run = Project("t1", "t2").Go();
            Assert.True(run.Result);
            Assert.Equal(Rows(Sql(t1)), Rows(Sql(t1.Replace("{0}", "{1}"))));
            // Datetimes render in the invariant culture as MM/dd/yyyy HH:mm:ss, and null prices or
            // dates as empty fields.
            Assert.Equal("2,TWO,2.00,|3,three,3.25,06/07/2021 08:09:10|4,four,4.00,", Rows(Sql(t1.Replace("{0}", "{1}"))));
            Assert.Equal("a,5|b,2", Rows(Sql("SELECT code,qty FROM `{1}`.t2 ORDER BY code")));
            // The old copies of the updated and the deleted row lie inside the source's mask range:
            // they go by key, in one transaction.
            Assert.Equal(new long[] { 2, 2, 0 }, new[] { run.Item(0).AddCount, run.Item(0).DeleteCount, run.Item(0).CleanCount });

            // A third run with no source changes must add or delete nothing in either table.
            run = Project("t1", "t2").Go();
            Assert.True(run.Result);
            Assert.Equal(0, run.Item(0).AddCount + run.Item(0).DeleteCount + run.Item(1).AddCount + run.Item(1).DeleteCount);

            // A timestamp with fractions is no mask (the ranges compare whole seconds): the worker adds its own.
            Sql("CREATE TABLE `{0}`.fr (id INT PRIMARY KEY, ts TIMESTAMP(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3) ON UPDATE CURRENT_TIMESTAMP(3));"
                + "INSERT INTO `{0}`.fr VALUES (1,'2024-01-01 00:00:00.700'),(2,'2024-01-01 00:00:01.300'),(3,'2024-01-01 00:00:05.900');");
            // Three rows whose fractional timestamps span several seconds must all arrive in the
            // target.
            Assert.True(Project("fr").Go().Result);
            Assert.Equal("1|2|3", Rows(Sql("SELECT id FROM `{1}`.fr ORDER BY id")));
        }

        [Fact]
        public void Worker_ReportsItsErrors()
        {
            Run run = Project("t1");
            // Only the source password is wrong, so the failure must be reported against the
            // source connection.
            run.Info.SourceAddress = Address(src, pwd: "wrong");
            Assert.False(run.Go().Result);
            Assert.Equal(SyncState.IsErr, run.Item(0).State);
            Assert.Equal((int)Code.SOURCE_CONNECT_FAIL_ARGS, run.Item(0).MessageCode);
            Assert.Equal((int)Code.SYNC_STOP_FAIL, run.State.MessageCode);
            // The server's refusal is kept in the item's message, in its log line and in the client's answer.
            Assert.Contains("Access denied", run.Item(0).MessageArgs.Last());
            Assert.Contains(LogLines(run), l => l.Contains("code " + (int)Code.SOURCE_CONNECT_FAIL_ARGS + "\t") && l.Contains("t1") && l.Contains("Access denied"));
            // The registry's reply carries the server's refusal as its first message argument.
            Assert.Contains("Access denied", SyncerRegistry.GetDatabaseNames(Address(src, pwd: "wrong"), 5).MessageArgs[0]);

            run = Project("t1");
            // An unknown target syncer fails the whole run. The state's arguments are 2 and the
            // syncer name.
            run.Info.DestAddress.SyncerName = "NO-SYNCER";
            Assert.False(run.Go().Result);
            Assert.Equal((int)Code.SYNCER_PLUG_NOT_EXIST, run.State.MessageCode);
            Assert.Equal(new[] { "2", "NO-SYNCER" }, run.State.MessageArgs);

            // A project without tables still returns true, but with its own stop code.
            run = Project();
            Assert.True(run.Go().Result);
            Assert.Equal((int)Code.SYNC_STOP_SUCC_BUT_CONT, run.State.MessageCode);

            // A table without key: refused in merge mode unless the worker may add a key column.
            run = Project("nokey");
            run.Info.ConfigInfo.Optimize_AllowAutoGenPK = false;
            AssertFailed(run.Go(), Code.SYNC_OPERATION_EMPTY_PK_TABLE_ARGS);
            // With the default config the worker adds _PK_SYNC_V2 to the target table; in v order
            // its values are 1 and 2.
            Assert.True(Project("nokey").Go().Result);
            Assert.Equal("1,7|2,8", Rows(Sql("SELECT _PK_SYNC_V2,v FROM `{1}`.nokey ORDER BY v")));

            // The item's filter copies only the matching rows; a broken one fails the item.
            run = Project("t1");
            // Writing to a separate target table keeps the filtered copy apart from the full copy
            // of t1.
            run.Info.TransContent[0].DestObjectName = "t1f";
            run.Info.TransContent[0].TransContent.TransConds = "id >= 2";
            Assert.True(run.Go().Result);
            Assert.Equal("2|3", Rows(Sql("SELECT id FROM `{1}`.t1f ORDER BY id")));
            // The same Run is reused with a filter that names an absent column, so opening the
            // source reader fails.
            run.Info.TransContent[0].TransContent.TransConds = "no_such_column = 1";
            AssertFailed(run.Go(), Code.SOURCE_DATAREADER_OPEN_FAIL_ARGS);

            run = Project("t1", "t2");
            // Cancelled before Go: the run stops as aborted, and every item is marked aborted with
            // message code 20010.
            run.Cancel.Cancel();
            Assert.False(run.Go().Result);
            Assert.Equal((int)Code.SYNC_STOP_ABORTED, run.State.MessageCode);
            Assert.All(run.Items.Items, i => { Assert.Equal(SyncState.IsAbort, i.State); Assert.Equal(20010, i.MessageCode); });
        }

        /// <summary>Opens the SQL builders of the SQL Server dialect on a table of known columns.</summary>
        private sealed class SqlServerProbe : SqlServerDialect
        {
            /// <summary>
            /// Accepts any connector and gives the dialect its own token source.
            /// </summary>
            public SqlServerProbe(IDatabaseConnector connector) : base(connector, new CancellationTokenSource()) { }

            /// <summary>
            /// Lets the test set the column list that the builders read.
            /// </summary>
            public void SetColumns(DBColumnInfoColl columns) { TableColumns = columns; }
            public string MinMaxCount(long a, long b) { return GetMinMaxCountSql(a, b); }
            public string TopMax(long a, int top, long b) { return GetTopNMaxSql(a, top, b); }
            public string DeleteRange(long a, long b, bool inside) { return GetDeleteRangeSql(a, b, inside); }
            public string DeleteIn(FilterSet.RangeFilter r) { return GetDeleteRangeInSql(r); }
            public string Ordered(long a, long b, bool source) { return GetSelectOrderedSql(a, b, null, source); }
            public string Create(DBColumnInfoColl c) { return GetCreateTableSql(c, null, false); }
        }

        private static DBColumnInfo Col(string name, string type, long? len = null, bool pk = false)
        {
            // Key columns are NOT NULL and all others nullable, which matches the CREATE TABLE
            // text asserted below.
            return new DBColumnInfo { ColumnName = name, ColumnType = type, ColumnMaxLen = len, IsPrimaryKey = pk, ColumnNullable = !pk };
        }

        [Fact]
        public void SqlServerDialect_BuildsIncrementalSqlAndMapsTypesToMySql()
        {
            // Both connectors are created with a null second argument; the checks below compare
            // only the generated SQL text.
            var table = new SqlServerProbe(DataProviderFactory.CreateConnector(DBVersion.SQLServer, null));
            var peer = new MySqlDialect(DataProviderFactory.CreateConnector(DBVersion.MySql, null), new CancellationTokenSource());
            // Set up as a source with the filter id > 0. With the ts timestamp column present, the
            // dialect reports ts as SourceName and Incremental as TargetMode.
            table.Synchronize(peer, SyncDirection.Source, false, "cat", "dbo", "t", "id > 0", null, 1);
            table.SetColumns(new DBColumnInfoColl { Col("id", "int", pk: true), Col("name", "nvarchar", 50), Col("ts", "timestamp") });
            Assert.True(table.IsBusy());
            Assert.Equal("ts", table.SourceName);
            Assert.Equal(App.Modes.SyncMode.Incremental, table.TargetMode);

            // Each range query wraps the mask column in CONVERT(BIGINT,...) and appends the item
            // filter in parentheses after the range.
            Assert.Equal("SELECT CONVERT(BIGINT,MIN([ts])) a,CONVERT(BIGINT,MAX([ts])) b,COUNT(*) c FROM [cat].[dbo].[t]  WHERE [ts] BETWEEN CONVERT(BIGINT,5) AND CONVERT(BIGINT,9)  AND (id > 0)", table.MinMaxCount(5, 9));
            // Takes the first 100 mask values in order inside the range, and returns their maximum
            // and count.
            Assert.Equal("SELECT CONVERT(BIGINT,MAX(a)) m2,COUNT(*) c FROM (SELECT TOP 100 [ts] a FROM [cat].[dbo].[t]  WHERE [ts] BETWEEN CONVERT(BIGINT,5) AND CONVERT(BIGINT,9)  AND (id > 0) ORDER BY [ts]) TAB_1", table.TopMax(5, 100, 9));
            // Passing false for inside turns the range into NOT BETWEEN.
            Assert.Equal("DELETE FROM [cat].[dbo].[t] WHERE [ts] NOT BETWEEN CONVERT(BIGINT,5) AND CONVERT(BIGINT,9)  AND (id > 0)", table.DeleteRange(5, 9, false));
            // As a source, the ordered read compares ts with bounds converted to TIMESTAMP.
            Assert.Equal("SELECT CONVERT(BIGINT,[ts])  FROM [cat].[dbo].[t]  WHERE [ts] BETWEEN CONVERT(TIMESTAMP,CAST(5 AS BIGINT)) AND CONVERT(TIMESTAMP,CAST(9 AS BIGINT))  AND (id > 0) ORDER BY [ts]", table.Ordered(5, 9, true));

            // As the target of a MySQL source (merge mode) the dates are written the same way in every culture.
            var target = new SqlServerProbe(DataProviderFactory.CreateConnector(DBVersion.SQLServer, null));
            target.Synchronize(peer, SyncDirection.Dest, false, "cat", "dbo", "t", null, null, 1);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the epoch literal must keep its ISO form. The finally block restores the
            // thread culture so that later code sees the original one.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Contains("DATEDIFF(ss,'1970-01-01T00:00:00.000',", target.Ordered(5, 9, false));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Two small runs of the delete set combine into one range with an IN list of target literals.
            var set = new FilterSet(10, 10);
            // Feeds 5, 7 and 8 into the set, with method_2 between 5 and 7, before method_3 builds
            // its ranges against table.
            set.method_1(5, null); set.method_2(); set.method_1(7, null); set.method_1(8, null);
            set.method_3(table, 50, false);
            Assert.Equal(1, set.Count);
            Assert.Equal("DELETE FROM [cat].[dbo].[t] WHERE [ts] BETWEEN CONVERT(BIGINT,5) AND CONVERT(BIGINT,8) AND [ts] IN (CONVERT(BIGINT,5),CONVERT(BIGINT,7),CONVERT(BIGINT,8))  AND (id > 0)", table.DeleteIn(set[0]));
            // The primary-key constraint name is matched loosely with \w+, and line breaks may be
            // CRLF or LF.
            Assert.Matches(@"^CREATE TABLE \[cat\]\.\[dbo\]\.\[t\] \(\r?\n\[id\] int NOT NULL\r?\n,\[name\] nvarchar\(50\) NULL\r?\n,CONSTRAINT \[PK_\w+\] PRIMARY KEY  CLUSTERED \(\[id\]\)\r?\n\)$",
                table.Create(new DBColumnInfoColl { Col("id", "int", pk: true), Col("name", "nvarchar", 50) }));

            // nvarchar with length -1 becomes longtext, money becomes decimal(19,4),
            // uniqueidentifier becomes char(38), image becomes longblob, timestamp becomes bigint,
            // and tinyint becomes tinyint unsigned. The lambda rebuilds each type text from
            // length, precision and signedness.
            var mapped = table.MapColumns(new DBColumnInfoColl { Col("a", "nvarchar", 50), Col("b", "nvarchar", -1), Col("c", "money"), Col("d", "uniqueidentifier"), Col("e", "image"), Col("ts", "timestamp"), Col("f", "tinyint") },
                DBVersion.SQLServer, null, DBVersion.MySql, null);
            Assert.Equal(new[] { "varchar(50)", "longtext", "decimal(19,4)", "char(38)", "longblob", "bigint", "tinyint unsigned" },
                mapped.Select(c => c.ColumnType + (c.ColumnMaxLen != null ? "(" + c.ColumnMaxLen + ")" : "") + (c.ColumnPrecision != null ? "(" + c.ColumnPrecision + "," + c.ColumnScale + ")" : "") + (c.IsSigined == DBColumnInfo.IS_UNSIGNED ? " unsigned" : "")).ToArray());
            // A type with no mapping throws. The exception carries the source type name and the
            // target version name.
            var ex = Assert.Throws<ns53.SchemaException>(() => table.MapColumns(new DBColumnInfoColl { Col("v", "sql_variant") }, DBVersion.SQLServer, null, DBVersion.MySql, null));
            Assert.Equal(new[] { "sql_variant", "MySql" }, new[] { ex.String_0, ex.String_1 });
        }
    }
}
