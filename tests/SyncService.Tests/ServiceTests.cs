/*
 * Tests the service program and its two WCF services. ProgramStartsAndStopsItsHosts drives
 * ServiceRunner.Start and Stop and probes the configured ports over TCP. The other two tests host
 * a single service on a free port through Client and call it through a channel built from the
 * service contract. Scheduler and settings state is shared through SchedulerTests and
 * DbProjectsTests, and the AppSettings collection keeps these tests from running alongside others
 * in that collection. Each test instance gets its own database name, and Dispose drops it.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using MySqlConnector;
using ServiceHosting;
using ThirdPartyQuery;
using TorlaLia.DataConnector.Entity.ConnectionComplex;
using TorlaLia.SyncNavigator.CommLib.ClientQuery.SyncService.SyncDB;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using Xunit;

namespace SyncService.Tests
{
    /// <summary>
    /// The program: its start and stop, and both WCF services through clients built from their contracts.
    /// </summary>
    [Collection("AppSettings")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// The server, port, user and password come from this one builder: Address splits it back
        /// into SyncAddress fields, and Dispose and the table setup connect with it directly.
        /// </summary>
        private readonly MySqlConnectionStringBuilder env = new MySqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("SYNC_TEST_MYSQL") ?? "Server=127.0.0.1;Port=3307;User ID=sync;Password=syncpw");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own name: "svc_" plus
        /// the first 10 of the 32 hex digits of a GUID.
        /// </summary>
        private readonly string db = "svc_" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public void Dispose()
        {
            using (var conn = new MySqlConnection(env.ConnectionString))
            {
                conn.Open();
                // IF EXISTS lets this run after tests that never created either database, such as
                // ProgramStartsAndStopsItsHosts.
                new MySqlCommand("DROP DATABASE IF EXISTS `" + db + "`; DROP DATABASE IF EXISTS `" + db + "_new`", conn).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port. Stopping the listener releases that
        /// port so the service host can bind it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The host is opened before the channel is created, so calls reach a listening endpoint.
        /// The caller owns the returned host and must close it.
        /// </summary>
        private static T Client<T>(object service, out ServiceHost host)
        {
            int port = FreePort();
            host = ServiceRunner.OpenHost(service, typeof(T), port);
            return new ChannelFactory<T>(ServiceRunner.CreateBinding(), new EndpointAddress(ServiceRunner.Address(typeof(T), port))).CreateChannel();
        }

        /// <summary>
        /// A null catalog addresses the server without selecting a database. A null pwd falls back
        /// to the configured password, so Address(null, "wrong") differs only in its password.
        /// </summary>
        private SyncAddress Address(string catalog, string pwd = null)
        {
            return new SyncAddress { SyncerName = "MySQL-SYNCER", ConnAddress = env.Server + ":" + env.Port, DbCatalog = catalog, ConnUserID = env.UserID, ConnUserPwd = pwd ?? env.Password, ConnectionComplex = new Connection_MySQL() };
        }

        /// <summary>
        /// The GUID follows the id, so Project(601) carries "guid-601", which DBSYNC_FindUIDByGUID
        /// looks up below.
        /// </summary>
        private static DBSyncProjectInfo Project(long id, string name)
        {
            return new DBSyncProjectInfo { Id = id, Name = name, GUID = "guid-" + id, TransContent = new DBSyncProjectItemColl() };
        }

        [Fact]
        public void ProgramStartsAndStopsItsHosts()
        {
            // The path is built for today's date, the same file the runner is expected to write
            // to.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG", "SystemLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
            var runner = new ServiceRunner();
            runner.Start();
            try
            {
                // Connect succeeds only while something listens on the port, so each pass proves
                // one service is up.
                foreach (int port in new[] { Configuration.ServiceConfig.ClientServicePort, Configuration.ServiceConfig.ThirdPartyPort })
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect("127.0.0.1", port);
                    }
                }
            }
            finally
            {
                runner.Stop();
            }
            // After Stop, nothing listens on the client port any more, so connecting there must
            // fail.
            Assert.Throws<SocketException>(() => new TcpClient().Connect("127.0.0.1", Configuration.ServiceConfig.ClientServicePort));
            string text = File.ReadAllText(log);
            // The tabs on both sides make each id match as a whole tab-delimited field rather than
            // as part of a longer number.
            foreach (string id in new[] { "\t10010\t", "\t10101\t", "\t10011\t", "\t10012\t", "\t10013\t" })
                Assert.Contains(id, text);
        }

        [Fact]
        public void ClientServiceAnswersThroughItsContract()
        {
            ServiceHost host;
            var client = Client<ISyncTransferInvokeManager>(new SyncTransferInvokeService(), out host);
            try
            {
                Assert.Equal(2, client.QueryAllSupportedInfo().Count);
                Assert.Equal(2, client.QueryAllValidatorInfo().Count);
                Assert.Equal(2, client.QueryAllAddrEncodingInfo().Count);
                Assert.Equal(SyncConnectResultCode.SUCC, client.TestSyncAddress(Address(null)).Code);
                Assert.NotEqual(SyncConnectResultCode.SUCC, client.TestSyncAddress(Address(null, "wrong")).Code);

                Assert.True(client.CreateNewDatabase(Address(null), db));
                // Calling it a second time with the same name must still return true, so creating
                // an existing database counts as success.
                Assert.True(client.CreateNewDatabase(Address(null), db));
                using (var conn = new MySqlConnection(env.ConnectionString))
                {
                    conn.Open();
                    // The table is made with direct SQL, outside the service, so the structure and
                    // data queries below have two known rows to find.
                    new MySqlCommand("CREATE TABLE `" + db + "`.t (id INT PRIMARY KEY, name VARCHAR(20)); INSERT INTO `" + db + "`.t VALUES (1,'a'),(2,'b')", conn).ExecuteNonQuery();
                }
                Assert.Contains(db, client.EnumSyncAddressCatalog(Address(null)).Data);
                Assert.Equal("t", client.QuerySyncAddressDBStruct(Address(db), true, true, db, null, true).Data.TableInfo[0].TableName);
                Assert.Equal(2, client.QuerySyncAddressDBTableStruct(Address(db), db, null, "t").Data.Count);
                // The one entry joins the catalog and table t into a single string. The expected
                // size of 2 is the two rows inserted above.
                Assert.Equal(new long[] { 2 }, client.QueryAutoSortByTableSize(Address(db), new[] { db + "$%$$%$t" }).Data);
                // Asking for 1 preview row returns only 1 of the 2 rows.
                Assert.Equal(1, client.QuerySyncAddressPreviewData(Address(db), 1, db, null, "t", null).Data.Rows.Count);

                SchedulerTests.LoadScheduler(new[] { Project(501, "Stored") });
                // Stored project 501 gets LICENSE_IS_EXPIRED while unknown id 999 gets
                // OBJ_NOT_FOUND, so the two codes tell a loaded project from a missing one.
                Assert.Equal(SyncInvokeResultCode.LICENSE_IS_EXPIRED, client.ManualAddToThreadPool(501));
                Assert.Equal(SyncInvokeResultCode.OBJ_NOT_FOUND, client.ManualAddToThreadPool(999));
                Assert.True(client.ManualChangeSyncProject(501));
                // The add was refused, so 501 was never in the pool and removing it finds nothing.
                Assert.Equal(SyncInvokeResultCode.OBJ_NOT_FOUND, client.ManualDelFromThreadPool(501));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ThirdPartyServiceChecksCredentials()
        {
            ServiceHost host;
            var service = new ThirdPartyQueryService();
            var client = Client<IThirdPartyQuery>(service, out host);
            DbProjectsTests.SetSetting("THIRDPARTY_QUERY_VALID_ID", "app");
            // The stored password is the service's own DBSYNC_MakeProjectPwd output for "secret",
            // not the plain text.
            DbProjectsTests.SetSetting("THIRDPARTY_QUERY_VALID_PWD", service.DBSYNC_MakeProjectPwd("secret"));
            try
            {
                var task = SchedulerTests.LoadScheduler(new[] { Project(601, "Third") });
                Assert.Equal(1, client.Test());
                // The remote call and the local instance must give the same output for the same
                // input.
                Assert.Equal(service.DBSYNC_MakeProjectPwd("secret"), client.DBSYNC_MakeProjectPwd("secret"));
                // 0 means the credentials were accepted. A wrong password must give any other
                // value.
                Assert.Equal(0, client.Connect("app", "secret", "1"));
                Assert.NotEqual(0, client.Connect("app", "nope", "1"));
                Assert.Equal(601, client.DBSYNC_FindUIDByName("app", "secret", "Third"));
                Assert.Equal(601, client.DBSYNC_FindUIDByGUID("app", "secret", "guid-601"));
                Assert.False(client.DBSYNC_IsProjectRunning("app", "secret", 601));
                Assert.Equal((int)SyncInvokeResultCode.LICENSE_IS_EXPIRED, client.DBSYNC_StartProject("app", "secret", 601));
                Assert.Equal((int)SyncInvokeResultCode.OBJ_NOT_FOUND, client.DBSYNC_StopProject("app", "secret", 601));
                // Before any run, progress and state both read 0.
                Assert.Equal(0f, client.DBSYNC_GetProjectProgress("app", "secret", 601));
                Assert.Equal(0, client.DBSYNC_GetProjectState("app", "secret", 601));

                // There is no message until a run finishes. The job is then started as User, and
                // the wait lasts until StopTime is set.
                Assert.Null(client.DBSYNC_GetProjectMessage("app", "secret", 601));
                SchedulerTests.StartJob(task, 601, StartupType.User);
                SchedulerTests.WaitFor(() => task.GetProjectState(601).StopTime != null);
                // The expected text is the resource string named after the enum name of the
                // state's MessageCode.
                string text = resDBSyncProjectStateMessageCode.ResourceManager.GetString(((DBSyncProjectStateMessageCode)task.GetProjectState(601).MessageCode).ToString());
                Assert.Equal(text, client.DBSYNC_GetProjectMessage("app", "secret", 601));
                Assert.Contains("7", client.DBSYNC_ParseDBLogMessage("app", "secret", 10000, "7"));

                // Disabling with 0 turns the reported state from 0 into -1.
                Assert.True(client.DBSYNC_SetProjectEnabled("app", "secret", 601, 0));
                Assert.Equal(-1, client.DBSYNC_GetProjectState("app", "secret", 601));

                // A wrong password makes the lookup return 0 instead of 601, and an unknown user
                // makes the start call return -1.
                Assert.Equal(0, client.DBSYNC_FindUIDByName("app", "wrong", "Third"));
                Assert.Equal(-1, client.DBSYNC_StartProject("intruder", "secret", 601));
                string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG", "SystemLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
                // The rejected calls are expected to leave this tab-delimited id in today's system
                // log.
                Assert.Contains("\t20204\t", File.ReadAllText(log));
            }
            finally
            {
                host.Close();
                // The credentials are cleared even when an assertion fails, so later tests in the
                // collection do not see them.
                DbProjectsTests.SetSetting("THIRDPARTY_QUERY_VALID_ID", null);
                DbProjectsTests.SetSetting("THIRDPARTY_QUERY_VALID_PWD", null);
            }
        }
    }
}
