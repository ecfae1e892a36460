/*
 * Tests SyncService2 reading sync projects from a SYNCPROJECT table in a fresh MariaDB database
 * per test instance. The table comes from the schema script in the source tree, found by climbing
 * up from the test binary's folder. SetSetting points READ_PROJECT_FROM_DB at the database by
 * writing into Mono's cached configuration through reflection, and Dispose clears both settings it
 * uses. The class joins the "AppSettings" collection, so xUnit won't run it in parallel with other
 * tests in that collection that change these settings.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using App.DataAccess;
using App.Models;
using MySqlConnector;
using ns73;
using ProjectSync;
using SyncNavigator.ProjectSync;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.ServerLib.DynamicService.ReadProjectFrom;
using Xunit;

namespace SyncService.Tests
{
    /// <summary>
    /// SyncService2: sync projects queued in a SYNCPROJECT table (MariaDB from SYNC_TEST_MYSQL).
    /// </summary>
    [Collection("AppSettings")]
    public class DbProjectsTests : IDisposable
    {
        /// <summary>
        /// Taken as a whole connection string with no fallback; ConnStr appends the database to it.
        /// </summary>
        private static readonly string Server = Environment.GetEnvironmentVariable("SYNC_TEST_MYSQL");
        private readonly string db = "dbproj_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// UIDs start at 900,000,000 plus a random multiple of 10 (0 to 9,999,990). Each test adds
        /// 1 to 3 to the base, keeping its rows apart from other runs that share the project store.
        /// </summary>
        private readonly long uidBase = 900000000L + new Random().Next(1000000) * 10L;

        public DbProjectsTests()
        {
            // The database doesn't exist yet, so this statement runs on a connection without one.
            Sql("CREATE DATABASE " + db, false);
            CreateTable("SYNCPROJECT");
        }

        public void Dispose()
        {
            Sql("DROP DATABASE IF EXISTS " + db, false);
            SetSetting("READ_PROJECT_FROM_DB", null);
            SetSetting("READ_PROJECT_FROM_DB_TYPE", null);
        }

        private string ConnStr
        {
            get { return Server + ";Database=" + db; }
        }

        /// <summary>
        /// Each call opens its own connection and returns the first column of the first row, or
        /// null when there is none; the deleted-row check relies on the null.
        /// </summary>
        private object Sql(string sql, bool inDb = true)
        {
            using (var conn = new MySqlConnection(inDb ? ConnStr : Server))
            {
                conn.Open();
                using (var cmd = new MySqlCommand(sql, conn))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>The table as the shipped MySQL schema creates it.</summary>
        private void CreateTable(string name)
        {
            // Climbs parent folders until the script is found. TrimEnd('/') makes GetDirectoryName
            // go up a level instead of only dropping a trailing slash. If the script is never
            // found, dir reaches null at the root and Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src/ProjectSync/Schema/SYNCPROJECT.mysql.sql")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            string sql = File.ReadAllText(Path.Combine(dir, "src/ProjectSync/Schema/SYNCPROJECT.mysql.sql"));
            // Only the CREATE TABLE text is renamed, so the same script can make other tables such
            // as EMPTYPROJECT.
            Sql(sql.Replace("CREATE TABLE SYNCPROJECT", "CREATE TABLE " + name));
        }

        /// <summary>Mono makes AppSettings afresh from its cached configuration on each read: the setting goes there.</summary>
        internal static void SetSetting(string key, string value)
        {
            // Reads Mono's private configSystem field and its Configuration property. Removing the
            // key first keeps Add from clashing with an existing entry, and a null value only
            // removes it.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var config = (System.Configuration.Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system, null);
            config.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
        }

        /// <summary>
        /// The settings must be in place before construction; Initialize then reads them.
        /// </summary>
        private static SyncService2 Service(string connStr)
        {
            SetSetting("READ_PROJECT_FROM_DB", connStr);
            SetSetting("READ_PROJECT_FROM_DB_TYPE", "MySql");
            return new SyncService2();
        }

        /// <summary>
        /// The XML that UserContent holds: a serialized project with the given id and name, marked
        /// as used.
        /// </summary>
        private static string Xml(long uid, string name)
        {
            var info = new DBSyncProjectInfo { Id = uid, Name = name, IsUsed = true };
            var writer = new StringWriter();
            new XmlSerializer(typeof(DBSyncProjectInfo)).Serialize(writer, info);
            return writer.ToString();
        }

        /// <summary>
        /// UpdateTime is fixed, so a later check can tell whether the service rewrote the row.
        /// </summary>
        private void Row(long uid, long ownerId, string content)
        {
            using (var conn = new MySqlConnection(ConnStr))
            {
                conn.Open();
                var cmd = new MySqlCommand("INSERT INTO SYNCPROJECT (UID, OwnerID, UpdateTime, UserContent) VALUES (@u, @o, '2020-01-02 03:04:05', @c)", conn);
                cmd.Parameters.AddWithValue("@u", uid);
                cmd.Parameters.AddWithValue("@o", ownerId);
                cmd.Parameters.AddWithValue("@c", content);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Without the setting, Initialize succeeds and the service stays empty. With a wrong
        /// password it fails and logs the 30012 and 1000 fields. With a good connection StartSync
        /// enables a 10,000 ms timer, and StopSync disables it.
        /// </summary>
        [Fact]
        public void Initialize_OffWithoutSettingFailsOnBadConnectionAndStartsTimer()
        {
            SetSetting("READ_PROJECT_FROM_DB", null);
            var service = new SyncService2();
            Assert.True(service.Initialize());
            Assert.True(service.IsEmpty);

            // Today's system log file, named by the date under LOG/SystemLog next to the test
            // binary.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG", "SystemLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
            service = Service(ConnStr + ";Password=wrong-" + db);
            Assert.False(service.Initialize());
            Assert.True(service.IsEmpty);
            Assert.Contains("\t30012\t1000\t", File.ReadAllText(log));

            service = Service(ConnStr);
            Assert.True(service.Initialize());
            Assert.False(service.IsEmpty);
            Assert.True(service.StartSync());
            var timer = (System.Timers.Timer)typeof(SyncService2).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            Assert.True(timer.Enabled);
            Assert.Equal(10000, timer.Interval);
            service.StopSync();
            Assert.False(timer.Enabled);
            ((IDisposable)service).Dispose();
        }

        [Fact]
        public void Tick_LoadsQueuedProjectsAndMarksRows()
        {
            // queued has OwnerID 1 and valid XML, broken has OwnerID 1 and cut-off XML, and done
            // has OwnerID 0. After the tick, queued is loaded and set to 0, broken is set to -1,
            // and done keeps both OwnerID and UpdateTime.
            long queued = uidBase + 1, broken = uidBase + 2, done = uidBase + 3;
            Row(queued, 1, Xml(queued, "queued " + db));
            Row(broken, 1, "<DBSyncProjectInfo><Name>broken");
            Row(done, 0, Xml(done, "done " + db));
            var service = Service(ConnStr);
            Assert.True(service.Initialize());
            // The stored project collection is saved before the tick and restored in finally, and
            // the queued task is removed, because the ProgressHub instances outlive this test.
            DBSyncProjectInfoColl stored = ProgressHub<ProjectInfoMapper>.Instance.Select();

            // Timer_Elapsed is invoked directly, with a null sender and arguments, instead of
            // waiting ten seconds for the timer.
            typeof(SyncService2).GetMethod("Timer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, null });

            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT OwnerID FROM SYNCPROJECT WHERE UID = " + queued)));
            Assert.Equal(-1L, Convert.ToInt64(Sql("SELECT OwnerID FROM SYNCPROJECT WHERE UID = " + broken)));
            Assert.Equal("0 2020-01-02 03:04:05", Sql("SELECT CONCAT(OwnerID, ' ', UpdateTime) FROM SYNCPROJECT WHERE UID = " + done));
            try
            {
                Assert.Equal("queued " + db, ProgressHub<ProjectInfoMapper>.Instance.Select(queued).Name);
                Assert.NotNull(ProgressHub<SyncProjectTask>.Instance.GetProjectState(queued));
                Assert.Null(ProgressHub<SyncProjectTask>.Instance.GetProjectState(done));
            }
            finally
            {
                ProgressHub<ProjectInfoMapper>.Instance.SaveData(stored);
                ProgressHub<SyncProjectTask>.Instance.RemoveTask(queued, null);
            }
        }

        [Fact]
        public void TableCalls_ReadWriteAndDeleteWithExtColumns()
        {
            // A column named Ext/Name acts as a path into the XML. On read its value replaces the
            // content's Name (row 6 reads back as SIX); on write the content's Name is copied into
            // the column.
            Sql("ALTER TABLE SYNCPROJECT ADD `Ext/Name` VARCHAR(100) NULL");
            Row(5, 1, Xml(5, "five"));
            Row(6, 0, Xml(6, "six"));
            Sql("UPDATE SYNCPROJECT SET `Ext/Name` = 'SIX' WHERE UID = 6");
            var service = Service(ConnStr);
            Assert.True(service.Initialize());

            string[] contents = service.GetAllUserContents<DBSyncProjectInfo, DBSyncProjectInfoColl>("SYNCPROJECT");
            Assert.Equal(2, contents.Length);
            Assert.Contains(contents, c => c.Contains("<Name>five</Name>"));
            Assert.Contains(contents, c => c.Contains("<Name>SIX</Name>"));
            // The next UID is the highest plus one: 6 gives 7. An empty table gives 1.
            Assert.Equal(7L, service.GetNextUid("SYNCPROJECT"));

            var item = new BaseItem { UID = 7, OwnerID = 1, UserContent = Xml(7, "seven") };
            // The item carries OwnerID 1, but the row is written with 0, as the following query
            // shows.
            Assert.True(service.InsertItem<DBSyncProjectInfo>("SYNCPROJECT", item));
            Assert.Equal("0 seven", Sql("SELECT CONCAT(OwnerID, ' ', `Ext/Name`) FROM SYNCPROJECT WHERE UID = 7"));
            item.UserContent = Xml(7, "SEVEN");
            Assert.True(service.UpdateItem<DBSyncProjectInfo>("SYNCPROJECT", item));
            Assert.Equal("SEVEN", Sql("SELECT `Ext/Name` FROM SYNCPROJECT WHERE UID = 7"));
            Assert.Contains("<Name>SEVEN</Name>", (string)Sql("SELECT UserContent FROM SYNCPROJECT WHERE UID = 7"));

            Assert.True(service.HasRecords("SYNCPROJECT"));
            // A second delete of the same UID returns false, because no row is left to remove.
            Assert.True(service.DeleteItem("SYNCPROJECT", 7));
            Assert.False(service.DeleteItem("SYNCPROJECT", 7));
            Assert.Null(Sql("SELECT UID FROM SYNCPROJECT WHERE UID = 7"));

            CreateTable("EMPTYPROJECT");
            Assert.False(service.HasRecords("EMPTYPROJECT"));
            Assert.Equal(1L, service.GetNextUid("EMPTYPROJECT"));
        }

        [Theory]
        [InlineData("Ext/Missing")]
        [InlineData("Ext/*")]
        public void WriteItem_FailsWhenExtPathSelectsNoneOrSeveralNodes(string column)
        {
            Sql("ALTER TABLE SYNCPROJECT ADD `" + column + "` VARCHAR(100) NULL");
            var service = Service(ConnStr);
            Assert.True(service.Initialize());
            Assert.Empty(service.GetAllUserContents<DBSyncProjectInfo, DBSyncProjectInfoColl>("SYNCPROJECT"));

            var item = new BaseItem { UID = 8, UserContent = Xml(8, "eight") };
            var ex = Assert.Throws<SyncException>(() => service.InsertItem<DBSyncProjectInfo>("SYNCPROJECT", item));
            Assert.EndsWith(column, ex.Message);
            Assert.False(service.HasRecords("SYNCPROJECT"));
        }
    }
}
