/*
 * Drives DbSyncWorker end to end between scratch MariaDB databases, one project option at a time.
 * NewDb makes databases named from a per-instance tag and records them for Dispose. Project builds
 * a project whose items copy the named tables. Start wraps it in a Run holding the state objects
 * the worker fills and a fresh run id, and Sync runs RunWithRetry synchronously. Results are
 * checked through table contents, item counters, and Run.Logged, which counts the lines for that
 * run id in today's DBSyncLog file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MySqlConnector;
using SyncEngine;
using TorlaLia.DataConnector.Entity.ConnectionComplex;
using TorlaLia.DevFrameworkLib.ExternalNotifier.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using Xunit;

namespace SyncService.Tests
{
    /// <summary>
    /// The sync project's options (events, retry, global lock, exchange and multi-source modes, table
    /// options, conversions, notifications), each through DbSyncWorker against MariaDB (SYNC_TEST_MYSQL).
    /// </summary>
    public class EngineOptionsTests : IDisposable
    {
        private static readonly MySqlConnectionStringBuilder env = new MySqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("SYNC_TEST_MYSQL") ?? "Server=127.0.0.1;Port=3307;User ID=sync;Password=syncpw");
        /// <summary>
        /// Run ids start at a random multiple of 1000 and rise through Interlocked. This keeps each
        /// run's lines in the shared daily log apart from other runs, including runs from earlier
        /// test sessions.
        /// </summary>
        private static long nextId = new Random().Next(1, 1000000) * 1000L;
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly List<string> dbs = new List<string>();

        public void Dispose()
        {
            foreach (string db in dbs) Sql("DROP DATABASE IF EXISTS `" + db + "`");
        }

        private string NewDb(string name, string sql)
        {
            string db = "eo_" + tag + "_" + name;
            dbs.Add(db);
            Sql("CREATE DATABASE `" + db + "`");
            if (sql != null) Sql(sql, db);
            return db;
        }

        private static object Sql(string sql, string db = null)
        {
            // AllowUserVariables lets scripts containing @ variables through MySqlConnector. A
            // null db becomes an empty Database, so statements such as CREATE DATABASE run without
            // a current catalog.
            var b = new MySqlConnectionStringBuilder(env.ConnectionString) { Database = db ?? "", AllowUserVariables = true };
            using (var c = new MySqlConnection(b.ConnectionString))
            {
                c.Open();
                using (var cmd = new MySqlCommand(sql, c)) return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Each row is joined with | and DB nulls become NULL. Values go through Convert.ToString,
        /// so dates follow the current culture, which is why TableOptions formats its date with
        /// DATE_FORMAT.
        /// </summary>
        private static List<string> Rows(string db, string sql)
        {
            var b = new MySqlConnectionStringBuilder(env.ConnectionString) { Database = db };
            var rows = new List<string>();
            using (var c = new MySqlConnection(b.ConnectionString))
            {
                c.Open();
                using (var r = new MySqlCommand(sql, c).ExecuteReader())
                    while (r.Read()) rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => r.IsDBNull(i) ? "NULL" : Convert.ToString(r.GetValue(i)))));
            }
            return rows;
        }

        private static SyncAddress Address(string db)
        {
            // The syncer name selects the MySQL syncer; the address is host:port, as the connector
            // expects.
            return new SyncAddress { SyncerName = "MySQL-SYNCER", ConnAddress = env.Server + ":" + env.Port, DbCatalog = db,
                ConnUserID = env.UserID, ConnUserPwd = env.Password, ConnectionComplex = new Connection_MySQL() };
        }

        private static DBSyncProjectInfo Project(string src, string dst, params string[] tables)
        {
            var info = new DBSyncProjectInfo { Name = "P", ConfigInfo = new DBSyncConfigInfo(), SourceAddress = Address(src), DestAddress = Address(dst),
                TransContent = new DBSyncProjectItemColl() };
            // Items are numbered from 1 in Int64_0, and Start gives each item state the same
            // number as OwnerID.
            for (int i = 0; i < tables.Length; i++)
                info.TransContent.Add(new DBSyncProjectItem { Int64_0 = i + 1, SourceObjectName = tables[i], SourceObjectType = "TABLE", TransContent = new DBSyncProjectItemTransContent() });
            return info;
        }

        private sealed class Run
        {
            public DBSyncProjectState State = new DBSyncProjectState { Caption = "P" };
            public DBSyncProjectItemStateColl Items = new DBSyncProjectItemStateColl();
            public bool Result;
            public DbSyncWorker Worker;
            public long Id;

            /// <summary>Whether the db-sync log holds the message code for this run (and how often).</summary>
            public int Logged(DBSyncProjectStateMessageCode code, string type = null)
            {
                // FileShare.ReadWrite lets the file be read while the logger keeps it open. A line
                // counts when, split on tabs, it has more than four fields, field 3 is this run's
                // id, field 1 matches the type if one is given, and field 4 ends with a space and
                // the code's number.
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG", "DBSyncLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
                string text;
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) text = reader.ReadToEnd();
                return text.Split('\n').Select(l => l.TrimEnd('\r').Split('\t')).Count(f => f.Length > 4 && f[3] == Id.ToString()
                    && (type == null || f[1] == type) && f[4].EndsWith(" " + (int)code));
            }
            public DBSyncProjectItemState Item(int i) { return Items.Items[i]; }
        }

        private static Run Start(DBSyncProjectInfo info)
        {
            var run = new Run();
            foreach (DBSyncProjectItem item in info.TransContent) run.Items.Items.Add(new DBSyncProjectItemState { OwnerID = item.Int64_0, Caption = item.SourceObjectName });
            run.Id = Interlocked.Increment(ref nextId);
            // A thread count below 1 becomes 1.
            run.Worker = new DbSyncWorker(new CancellationTokenSource(), Math.Max(1, info.ConfigInfo.Optmize_MaxThreadCount), 1, run.Id, info, run.State, run.Items, 0);
            return run;
        }

        private static Run Sync(DBSyncProjectInfo info)
        {
            Run run = Start(info);
            run.Result = run.Worker.RunWithRetry(false);
            return run;
        }

        /// <summary>
        /// Source table t with two rows, created in the current database of the batch.
        /// </summary>
        private const string Table = "CREATE TABLE t (id INT PRIMARY KEY, name VARCHAR(20)); INSERT INTO t VALUES (1,'a'),(2,'b');";

        [Fact]
        public void EventSql_RunsInTransactionsBeforeAndAfterTheRun()
        {
            string src = NewDb("s", Table + "CREATE TABLE ev (id INT);");
            string dst = NewDb("d", "CREATE TABLE ev (id INT);");
            DBSyncProjectInfo info = Project(src, dst, "t");
            DBSyncConfigInfo c = info.ConfigInfo;
            c.Event_InvokeSqlBeforeExec_Source = "INSERT INTO ev VALUES (1)";
            c.Event_InvokeSqlBeforeExec_Dest = "INSERT INTO ev VALUES (1)";
            c.Event_InvokeSqlAfterSucc_Source = "INSERT INTO ev VALUES (2)";
            c.Event_InvokeSqlAfterSucc_Dest = "INSERT INTO ev VALUES (2)";
            // Before-events insert 1 and after-events insert 2 on each side, so both ev tables end
            // with 1 and 2, and t is copied.
            Assert.True(Sync(info).Result);
            Assert.Equal(new[] { "1", "2" }, Rows(src, "SELECT id FROM ev ORDER BY id"));
            Assert.Equal(new[] { "1", "2" }, Rows(dst, "SELECT id FROM ev ORDER BY id"));
            Assert.Equal(2, Rows(dst, "SELECT id FROM t").Count);

            // A failing statement on one side rolls back the other side's; no item and no after-event runs.
            Sql("DELETE FROM ev", src);
            c.Event_InvokeSqlBeforeExec_Dest = "INSERT INTO missing VALUES (1)";
            // A new source row shows whether any item ran: the target keeps its two rows.
            Sql("INSERT INTO t (id, name) VALUES (3,'c')", src);
            Run run = Sync(info);
            Assert.False(run.Result);
            Assert.Equal(1, run.Logged(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_ERRR_ARGS, "Error"));
            // The source's before-event insert was rolled back along with the failed target
            // statement, so ev stays empty.
            Assert.Empty(Rows(src, "SELECT id FROM ev"));
            Assert.Equal(2, Rows(dst, "SELECT id FROM t").Count);

            // Scenario_NoTransForOT: no transaction, the source statement stays.
            c.Scenario_NoTransForOT = true;
            Assert.False(Sync(info).Result);
            Assert.Equal(new[] { "1" }, Rows(src, "SELECT id FROM ev"));

            // After-events run only after success: a failing item skips them.
            c.Event_InvokeSqlBeforeExec_Dest = null;
            Sql("DELETE FROM ev", src);
            // A missing source table fails the item, so only the before-event row 1 is left.
            info.TransContent[0].SourceObjectName = "missing";
            Assert.False(Sync(info).Result);
            Assert.Equal(new[] { "1" }, Rows(src, "SELECT id FROM ev"));
            // A target that can't be reached fails the before-events as well.
            info.TransContent[0].SourceObjectName = "t";
            c.Event_InvokeSqlBeforeExec_Dest = "INSERT INTO ev VALUES (1)";
            info.DestAddress.DbCatalog = dst + "_missing";
            run = Sync(info);
            Assert.False(run.Result);
            Assert.Equal(1, run.Logged(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_ERRR_ARGS, "Error"));
        }

        [Fact]
        public void RetryAndGlobalLock()
        {
            string src = NewDb("s", null);
            string dst = NewDb("d", null);
            DBSyncProjectInfo info = Project(src, dst, "t");
            // Up to two retries after a failed try.
            info.ConfigInfo.Other_RetryIfFailed = true;
            info.ConfigInfo.Other_RetryIfFailedCount = 2;
            Run run = Start(info);
            Task<bool> task = Task.Run(() => run.Worker.RunWithRetry(false));
            // The first try fails (no source table); the table appears while the worker waits to retry.
            Assert.True(SpinWait.SpinUntil(() => run.State.MessageCode == (int)DBSyncProjectStateMessageCode.SYNC_GLOBAL_WAIT_FOR_RETRY_ARGS, 30000));
            // The wait state's first argument is "1".
            Assert.Equal("1", run.State.MessageArgs[0]);
            Sql(Table, src);
            Assert.True(task.Result);
            Assert.Equal(2, Rows(dst, "SELECT id FROM t").Count);

            // Two workers with one key: the second waits until the first has finished.
            info = Project(src, dst, "t");
            info.ConfigInfo.Other_UseXLock = true;
            info.ConfigInfo.Other_UseXLockVAL = "K" + tag;
            // The three-second sleep keeps the first worker holding the lock long enough for the
            // second to be seen waiting.
            info.ConfigInfo.Event_InvokeSqlBeforeExec_Source = "DO SLEEP(3)";
            Run first = Start(info), second = Start(info);
            Task<bool> firstTask = Task.Run(() => first.Worker.RunWithRetry(false));
            // The second worker starts only after the first has a StartTime, so the first is the
            // one that takes the lock.
            Assert.True(SpinWait.SpinUntil(() => first.State.StartTime != null, 10000));
            DateTime firstEnd = DateTime.MinValue;
            // firstEnd is recorded when the first task finishes, and the second run's StartTime
            // must not be earlier.
            Task<bool> firstDone = firstTask.ContinueWith(t => { firstEnd = DateTime.Now; return t.Result; });
            Task<bool> secondTask = Task.Run(() => second.Worker.RunWithRetry(false));
            Assert.True(SpinWait.SpinUntil(() => second.State.MessageCode == (int)DBSyncProjectStateMessageCode.SYNC_GLOBAL_WAIT_FOR_XLOCK, 10000));
            Assert.False(firstTask.IsCompleted);
            Assert.True(firstDone.Result);
            Assert.True(secondTask.Result);
            Assert.True(second.State.StartTime >= firstEnd);
        }

        [Fact]
        public void ExchangeAndMultiSourceModes()
        {
            // Row 1 is stamped 5, row 2 is stamped 9, and row 3 has no stamp. With no
            // SourceUniqueValue set, EXCHR1 fails with SYNC_FOR_MASK_ID_NULL_ARGS.
            string src = NewDb("s", "CREATE TABLE t (id INT PRIMARY KEY, name VARCHAR(20), _SYNC_SOURCE_ID_V2 INT UNSIGNED NULL);"
                + "INSERT INTO t VALUES (1,'own',5),(2,'other',9),(3,'new',NULL);");
            string dst = NewDb("d", null);
            DBSyncProjectInfo info = Project(src, dst, "t");
            info.ConfigInfo.Scenario_ModeEXCHR1 = true;
            Run run = Sync(info);
            Assert.False(run.Result);
            Assert.Equal(1, run.Logged(DBSyncProjectStateMessageCode.SYNC_FOR_MASK_ID_NULL_ARGS, "Error"));

            // EXCHR1 skips the rows stamped with the worker's own value; the copies carry the value.
            info.SourceUniqueValue = 5;
            Assert.True(Sync(info).Result);
            // Only row 2 reaches the target. Row 1 carries the worker's own 5 and row 3 carries no
            // stamp; the copy is stamped 5.
            Assert.Equal(new[] { "2|5" }, Rows(dst, "SELECT id, _SYNC_SOURCE_ID_V2 FROM t ORDER BY id"));

            // EXCHW1 reads only the unstamped rows.
            string dst2 = NewDb("d2", null);
            info = Project(src, dst2, "t");
            info.ConfigInfo.Scenario_ModeEXCHW1 = true;
            info.SourceUniqueValue = 5;
            Assert.True(Sync(info).Result);
            // Only unstamped row 3 is copied, and it arrives stamped 5.
            Assert.Equal(new[] { "3|5" }, Rows(dst2, "SELECT id, _SYNC_SOURCE_ID_V2 FROM t ORDER BY id"));

            // Two sources feeding one target keep each other's rows; the source-id column is added where missing.
            string s1 = NewDb("m1", Table);
            string s2 = NewDb("m2", "CREATE TABLE t (id INT PRIMARY KEY, name VARCHAR(20)); INSERT INTO t VALUES (11,'x'),(12,'y');");
            string target = NewDb("mt", null);
            DBSyncProjectInfo p1 = Project(s1, target, "t"), p2 = Project(s2, target, "t");
            p1.SourceUniqueValue = 1;
            p2.SourceUniqueValue = 2;
            p1.TransContent[0].TransContent.IsMultiSource = p2.TransContent[0].TransContent.IsMultiSource = true;
            Assert.True(Sync(p1).Result);
            Assert.True(Sync(p2).Result);
            Sql("DELETE FROM t WHERE id = 2", s1);
            Assert.True(Sync(p1).Result);
            Assert.True(Sync(p2).Result);
            // s1's rows 1 and 2 are stamped 1, and s2's rows 11 and 12 are stamped 2. Deleting row
            // 2 from s1 removes it from the target on p1's next run, while s2's rows stay.
            Assert.Equal(new[] { "1|1", "11|2", "12|2" }, Rows(target, "SELECT id, _SYNC_SOURCE_ID_V2 FROM t ORDER BY id"));
        }

        [Fact]
        public void Exchange_ATableThatWasATargetServesAsASource()
        {
            // A and B exchange t both ways: once B has been a target it holds the target mask column, and
            // as a source its own mask takes that name. A chain A->B->C passes the rows on.
            string a = NewDb("a", Table);
            string b = NewDb("b", "CREATE TABLE t (id INT PRIMARY KEY, name VARCHAR(20)); INSERT INTO t VALUES (11,'x');");
            string c = NewDb("c", null);
            DBSyncProjectInfo ab = Project(a, b, "t"), ba = Project(b, a, "t"), bc = Project(b, c, "t");
            ab.ConfigInfo.Scenario_ModeEXCHW1 = ba.ConfigInfo.Scenario_ModeEXCHW1 = true;
            ab.SourceUniqueValue = 1;
            ba.SourceUniqueValue = 2;
            const string rows = "SELECT id, name FROM t ORDER BY id";
            // The order is ab, ba, ab. Between ba and the second ab, a gets an insert, an update
            // and a delete, and b gets a new row; the final ba run brings b's row back to a.
            foreach (DBSyncProjectInfo info in new[] { ab, ba, ab })
            {
                Run run = Sync(info);
                // On failure, the message shows the item's code and arguments.
                Assert.True(run.Result, run.Item(0).MessageCode + " " + string.Join(";", run.Item(0).MessageArgs ?? new string[0]));
                if (info == ba)
                {
                    Thread.Sleep(1100);
                    Sql("INSERT INTO t (id, name) VALUES (3,'c'); UPDATE t SET name='B' WHERE id=2; DELETE FROM t WHERE id=1;", a);
                    Sql("INSERT INTO t (id, name) VALUES (12,'y');", b);
                }
            }
            Assert.True(Sync(ba).Result);
            // Row 1 is gone, row 2 is renamed B and row 3 is added from a's changes; rows 11 and
            // 12 come from b. Both sides end equal, and bc then copies b to c as a plain one-way
            // run.
            Assert.Equal(new[] { "2|B", "3|c", "11|x", "12|y" }, Rows(a, rows));
            Assert.Equal(Rows(a, rows), Rows(b, rows));
            Assert.True(Sync(bc).Result);
            Assert.Equal(Rows(b, rows), Rows(c, rows));
        }

        [Fact]
        public void TableOptions()
        {
            string src = NewDb("s", Table + "CREATE TABLE u (id INT PRIMARY KEY, name VARCHAR(20), d DATETIME NULL);"
                + "INSERT INTO u VALUES (1,'a','2020-01-02 03:04:05'),(2,'bad','0500-06-01 00:00:00'),(3,'c',NULL);");
            string dst = NewDb("d", "CREATE TABLE u (id INT PRIMARY KEY, name VARCHAR(20), d DATETIME NULL, CHECK (name <> 'bad'));");
            DBSyncProjectInfo info = Project(src, dst, "t");
            info.ConfigInfo.Content_AllowCreateNewTable = false;
            // Without Content_AllowCreateNewTable the run fails, and t is not created in the
            // target.
            Assert.False(Sync(info).Result);
            Assert.Empty(Rows(dst, "SHOW TABLES LIKE 't'"));

            info.ConfigInfo.Content_AllowCreateNewTable = true;
            Assert.True(Sync(info).Result);
            // A new source column reaches the target with Content_AllowRewriterDestStruct.
            Sql("ALTER TABLE t ADD COLUMN extra INT NULL, ADD COLUMN more INT NULL; UPDATE t SET extra = id * 10, more = id;", src);
            info.ConfigInfo.Content_AllowRewriterDestStruct = true;
            Assert.True(Sync(info).Result);
            Assert.Equal(new[] { "1|10|1", "2|20|2" }, Rows(dst, "SELECT id, extra, more FROM t ORDER BY id"));

            // Rows that left the source's mask range stay with Content_Deny_DeleteRedundance or IsOldArchMode, and go without.
            Sql("UPDATE t SET _SYNC_RECV_FROM_V2 = '2020-01-01' WHERE id = 1", src);
            Assert.True(Sync(info).Result);
            Sql("DELETE FROM t WHERE id = 1", src);
            info.ConfigInfo.Content_Deny_DeleteRedundance = true;
            Assert.True(Sync(info).Result);
            info.ConfigInfo.Content_Deny_DeleteRedundance = false;
            info.TransContent[0].TransContent.IsOldArchMode = true;
            Assert.True(Sync(info).Result);
            // Both Content_Deny_DeleteRedundance and IsOldArchMode kept deleted row 1 in the
            // target; with both off it is removed.
            Assert.Equal(2, Rows(dst, "SELECT id FROM t").Count);
            info.TransContent[0].TransContent.IsOldArchMode = false;
            Assert.True(Sync(info).Result);
            Assert.Equal(new[] { "2" }, Rows(dst, "SELECT id FROM t"));

            // Content_ContinueUpdateOnError: the row the target rejects counts as failed, the rest are written;
            // Check_CommValCheck writes a date the target can't hold as NULL.
            info = Project(src, dst, "u");
            info.ConfigInfo.Content_ContinueUpdateOnError = true;
            info.ConfigInfo.Check_CommValCheck = true;
            Run run = Sync(info);
            // Row 2 fails the target's CHECK (name <> 'bad'), so FailCount is 1; rows 1 and 3 are
            // added.
            Assert.Equal(1, run.Item(0).FailCount);
            Assert.Equal(2, run.Item(0).AddCount);
            Assert.Equal(new[] { "1|2020-01-02 03:04:05", "3|NULL" }, Rows(dst, "SELECT id, DATE_FORMAT(d, '%Y-%m-%d %H:%i:%s') FROM u ORDER BY id"));
            Sql("UPDATE u SET name = 'b' WHERE id = 2", src);
            Assert.True(Sync(info).Result);
            // Once the name passes the check, row 2 lands with its date written as NULL.
            Assert.Equal(new[] { "2|NULL" }, Rows(dst, "SELECT id, d FROM u WHERE id = 2"));

            // Optmize_MaxThreadCount 2 runs two slow items at once.
            string par = NewDb("p", "CREATE TABLE a (id INT PRIMARY KEY); CREATE TABLE b (id INT PRIMARY KEY); INSERT INTO a VALUES (1); INSERT INTO b VALUES (1);");
            info = Project(par, NewDb("pd", null), "a", "b");
            info.ConfigInfo.Optmize_MaxThreadCount = 2;
            // The condition holds for every row but sleeps half a second per row, making each item
            // slow enough for the two to overlap.
            foreach (DBSyncProjectItem item in info.TransContent) item.TransContent.TransConds = "SLEEP(0.5) = 0";
            run = Sync(info);
            Assert.True(run.Result);
            // Each item starts before the other stops, so they ran at the same time.
            Assert.True(run.Item(0).StartTime < run.Item(1).StopTime && run.Item(1).StartTime < run.Item(0).StopTime);
        }

        [Fact]
        public void Conversions_RunInTheirOrder()
        {
            // MariaDB's seq_1_to_600 sequence table adds ids 3 to 602, each holding one character.
            string src = NewDb("s", "CREATE TABLE t1 (id INT PRIMARY KEY, v VARCHAR(20)); CREATE TABLE t2 LIKE t1; CREATE TABLE t3 LIKE t1;"
                + "INSERT INTO t1 VALUES (1,'cafÃ©'); INSERT INTO t2 VALUES (1,'cafÃ©'); INSERT INTO t3 VALUES (1,'國語 ok'),(2,NULL);"
                + "INSERT INTO t3 SELECT seq + 2, '語' FROM seq_1_to_600;");
            string dst = NewDb("d", null);
            DBSyncProjectInfo info = Project(src, dst, "t1", "t2", "t3");
            // t1 and t2 get the same forced recoding and the same conversion, with their order
            // swapped: t1 forces first and t2 converts first. The results differ, one '?' against
            // two.
            for (int i = 0; i < 2; i++)
            {
                DBSyncProjectItemTransContent tc = info.TransContent[i].TransContent;
                tc.Force_String_CharsetTypeFrom = "iso-8859-1";
                tc.Force_String_CharsetTypeTo = "utf-8";
                tc.Convert_String_CharsetTypeFrom = "utf-8";
                tc.Convert_String_CharsetTypeTo = "us-ascii";
                tc.Force_String_CharsetType_Order = i + 1;
                tc.Convert_String_CharsetType_Order = 2 - i;
            }
            info.TransContent[2].TransContent.Convert_String_LangType = TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity.Conversion.StringLanguageConversion.ToSimplified;
            // A small buffer moves t3 in more than one batch: every batch is converted.
            info.ConfigInfo.Buffer_ReceiveBufferSize = 10;
            Assert.True(Sync(info).Result);
            Assert.Equal(new[] { "caf?" }, Rows(dst, "SELECT v FROM t1"));
            Assert.Equal(new[] { "caf??" }, Rows(dst, "SELECT v FROM t2"));
            Assert.Equal(new[] { "国语 ok", "NULL" }, Rows(dst, "SELECT v FROM t3 WHERE id < 3 ORDER BY id"));
            Assert.Equal(new[] { "600" }, Rows(dst, "SELECT COUNT(*) FROM t3 WHERE v = '语'"));
        }

        /// <summary>A one-message SMTP server on 127.0.0.1; the task gives what the client sent.</summary>
        private static Task<string> SmtpListener(out int port)
        {
            // Port 0 lets the system choose a free port, which is returned through the out
            // parameter.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            return Task.Run(() =>
            {
                try
                {
                    // Serves one connection. It greets with 220, answers DATA with 354 and the
                    // lone "." with 250, answers QUIT with 221 and stops, and answers any other
                    // line with 250. The listener is stopped in finally.
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (var r = new StreamReader(client.GetStream(), Encoding.ASCII))
                    using (var w = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        var all = new StringBuilder();
                        bool data = false;
                        w.WriteLine("220 localhost");
                        // Lines are appended after each pass, so the break on QUIT leaves QUIT
                        // itself out of the returned text.
                        for (string line; (line = r.ReadLine()) != null; all.AppendLine(line))
                        {
                            if (data) { if (line == ".") { data = false; w.WriteLine("250 queued"); } }
                            else if (line.StartsWith("DATA")) { data = true; w.WriteLine("354 go on"); }
                            else if (line.StartsWith("QUIT")) { w.WriteLine("221 bye"); break; }
                            else w.WriteLine("250 localhost");
                        }
                        return all.ToString();
                    }
                }
                finally { listener.Stop(); }
            });
        }

        [Fact]
        public void Notifications_AfterTheRun()
        {
            string src = NewDb("s", Table);
            string dst = NewDb("d", null);
            string file = Path.Combine(Path.GetTempPath(), "eo_" + tag + ".txt");
            try
            {
                DBSyncProjectInfo good = Project(src, dst, "t"), bad = Project(src, dst, "missing");
                // {projectname} is filled though its case differs from {ProjectName} in the mail
                // title, and the unknown {x} is left as written.
                var notifier = new ExternalNotifierObject { NotifierType = ExternalNotifierType.WriteFile, WriteFilePath = file, WriteFileContent = "{projectname} {Result} {TransedCount}/{FailCount} {x};" };
                good.OuterNotifier = new ExternalNotifierObjectColl { notifier };
                bad.OuterNotifier = good.OuterNotifier;
                // CustomConds "1": success only; "2": failure only; anything else: always.
                foreach (string conds in new[] { "1", "2", "" })
                {
                    notifier.CustomConds = conds;
                    Assert.True(Sync(good).Result);
                    Assert.False(Sync(bad).Result);
                    notifier.WriteFileIsAppend = true;
                }
                Assert.Equal("P Succeeded 2/0 {x};P Failed 0/0 {x};P Succeeded 0/0 {x};P Failed 0/0 {x};", File.ReadAllText(file));

                // A run file, waited for.
                File.Delete(file);
                // ExecuteFileIsWait makes the run wait for the shell, so the file exists by the
                // time Sync returns.
                good.OuterNotifier = new ExternalNotifierObjectColl { new ExternalNotifierObject { NotifierType = ExternalNotifierType.ExecuteFile,
                    ExecuteFilePath = "/bin/sh", ExecuteFileArgs = "-c \"echo {Result} > " + file + "\"", ExecuteFileIsWait = true } };
                Assert.True(Sync(good).Result);
                Assert.Equal("Succeeded", File.ReadAllText(file).Trim());

                // A mail through the sender found by its login.
                int port;
                Task<string> mail = SmtpListener(out port);
                var sender = new TorlaLia.DevFrameworkLib.ExtendData.Entity.EMailSenderObject { ServerAddress = "127.0.0.1", ServerPort = port };
                // The hook returns the local sender only for the one login the mailer names; any
                // other login gets null.
                App.Models.ProgressHub<MailCallbacks.MailHandlers>.Instance.FindSenderByLogin = login => login == "sync@example.test" ? sender : null;
                var mailer = new ExternalNotifierObject { NotifierType = ExternalNotifierType.SendMail, SendMailSender = "sync@example.test",
                    SendMailReceiver = "admin@example.test", SendMailTitle = "{ProjectName}: {Result}", SendMailContent = "Copied {TransedCount} rows." };
                bad.OuterNotifier = new ExternalNotifierObjectColl { mailer };
                Assert.False(Sync(bad).Result);
                // The mail arrives within 20 seconds, with the recipient, the filled title and the
                // filled content.
                Assert.True(mail.Wait(20000));
                Assert.Contains("RCPT TO:<admin@example.test>", mail.Result);
                Assert.Contains("Subject: P: Failed", mail.Result);
                Assert.Contains("Copied 0 rows.", mail.Result);

                // A failing notifier (no such sender) is reported and leaves the result alone.
                mailer.SendMailSender = "nobody@example.test";
                good.OuterNotifier = bad.OuterNotifier;
                Run run = Sync(good);
                Assert.True(run.Result);
                // The failure is logged once as ERROR_COMMON_ARGS, and the run still reports
                // success.
                Assert.Equal(1, run.Logged(DBSyncProjectStateMessageCode.ERROR_COMMON_ARGS, "Error"));
            }
            finally { File.Delete(file); }
        }
    }
}
