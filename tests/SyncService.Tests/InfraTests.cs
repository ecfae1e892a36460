/*
 * Tests for the service's shared infrastructure: turning log entries into text and icons,
 * appending them to per-day log files, writing and reading the mail-sender store file, counting
 * traffic bytes per second, and painting the calendar head control. The store and sampler tests
 * work on the process-wide instances reached through ProgressHub, and ServiceConfig.WireCallbacks
 * links MailHandlers to them. The paint test first makes sure an X display exists.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using App.Models;
using Configuration;
using LogMessageMapping;
using MailCallbacks;
using MailSenders;
using ns69;
using ns97;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DevFrameworkLib.ExtendData.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using TrafficMonitoring;
using Xunit;

// The program's parts are process-wide (the scheduler, the stores, the settings, the traffic counter that every sync
// run reports to): the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyncService.Tests
{
    public class InfraTests
    {
        /// <summary>
        /// The log day files and the store files are found under this directory.
        /// </summary>
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void LogMessages_ComeFromTheResourcesWithTheirData()
        {
            // The entry's data string is filled into the message text; here it is the port.
            Assert.Equal("The client service could not listen on port 9004",
                LogPresentation.FormatMessage(LogEntryFactory.Create(LogType.Error, SystemLogID.SERVICE_START_FAIL_CLIENTSERVICE_PORT, 1L, "9004"), ServerLogType.SystemLog));
            // An entry with null data still gets its plain text.
            Assert.Equal("The service is starting",
                LogPresentation.FormatMessage(LogEntryFactory.Create(LogType.Info, SystemLogID.SERVICE_STARTING, 1L, null), ServerLogType.SystemLog));
            // An entry built by hand, with an event id and data, is read as an admin entry.
            Assert.Equal("Administrator root logged in",
                LogPresentation.FormatMessage(new LogEntry { EventID = (int)AdminLogID.ADMIN_USER_LOGIN, Datas = new[] { "root" } }, ServerLogType.AdminLog));

            // The db-sync entries as DbSyncWorker and SyncProjectTask write them: the message code in Datas.
            string code = LogFormatter<LogEntryType>.smethod_3(DBSyncProjectStateMessageCode.SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR);
            // smethod_3 gives the message code's number as text, and the entry then carries it in
            // Datas.
            Assert.Equal("72002", code);
            // Only the first data array appears in the text; the second one, holding next, does
            // not show up in the message.
            LogEntryType other = LogEntryFactory2.Create(LogType.Error, DBSyncLogID.SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR, 5L, new[] { code }, new[] { "next" });
            Assert.Equal("The follow-up sync project could not be started, code 72002", LogPresentation.FormatMessage(other, ServerLogType.DBSyncLog));
            // This overload takes no log type and makes the entry Info.
            LogEntryType aborted = LogEntryFactory2.Create(DBSyncLogID.SYNC_ABORTED, 5L);
            Assert.Equal(LogType.Info, aborted.Type);
            Assert.Equal("Sync project aborted", LogPresentation.FormatMessage(aborted, ServerLogType.DBSyncLog));

            // Ids with no text of their own (SyncService2's S_ItemIDBase + 12, a gap inside a band, a system id
            // read as an admin id) fall back to the common result texts.
            Assert.Equal(CommResult<int>.ParseDefMessage(30012, new string[0]),
                LogPresentation.FormatMessage(LogEntryFactory.Create(LogType.Error, SystemLogID.S_ItemIDBase + 12, 1000L, "boom"), ServerLogType.SystemLog));
            // The fallback text includes the id itself.
            Assert.Contains("30012", CommResult<int>.ParseDefMessage(30012, new string[0]));
            // Each pair is an id that has no text in that log kind, and each is checked against
            // the same fallback.
            foreach (var pair in new[] { Tuple.Create(10005, ServerLogType.SystemLog), Tuple.Create(10003, ServerLogType.AdminLog), Tuple.Create(4, ServerLogType.DBSyncLog) })
            {
                Assert.Equal(CommResult<int>.ParseDefMessage(pair.Item1, new string[0]),
                    LogPresentation.FormatMessage(new LogEntry { EventID = pair.Item1 }, pair.Item2));
            }

            // Every log type, and the undefined value 0, gets a 16 by 16 icon.
            foreach (LogType type in new[] { LogType.Info, LogType.Alert, LogType.Error, LogType.CerError, (LogType)0 })
            {
                Assert.Equal(new Size(16, 16), LogPresentation.GetIcon(type).Size);
            }
        }

        [Fact]
        public void LogFormatter_AppendsToTheDayFileAndNeverThrows()
        {
            // A fresh GUID marks the line, so the test finds its own entry among those left by
            // earlier runs.
            string marker = Guid.NewGuid().ToString("N");
            LogEntry entry = LogEntryFactory.Create(LogType.Error, SystemLogID.SERVICE_START_FAIL, 7L, marker);
            LogFormatter<LogEntry>.Write(entry);
            // The writer picks the file by log kind and by the entry's own date, giving
            // LOG/SystemLog/yyyyMMdd.log under the base directory.
            string file = Path.Combine(BaseDir, "LOG", "SystemLog", entry.EntryTime.ToString("yyyyMMdd") + ".log");
            // A line ends with tab-separated fields: the type, the event id (10001 here), the
            // number passed to Create (7) and the message; Single also proves the entry was
            // written only once.
            Assert.EndsWith("\tError\t10001\t7\tThe service failed to start: " + marker, File.ReadAllLines(file).Single(l => l.Contains(marker)));

            LogEntryType sync = LogEntryFactory2.Create(LogType.Info, DBSyncLogID.SYNC_GLOBAL_STATE_MESSAGE, 8L, new[] { marker }, null);
            LogFormatter<LogEntryType>.Write(sync);
            string syncFile = Path.Combine(BaseDir, "LOG", "DBSyncLog", sync.EntryTime.ToString("yyyyMMdd") + ".log");
            // In a DBSyncLog entry, the first data item is put into the message as its code.
            Assert.EndsWith("\t8\tSync project message, code " + marker, File.ReadAllLines(syncFile).Single(l => l.Contains(marker)));

            // A day file that can't be written loses the line; the caller sees nothing.
            string lost = Guid.NewGuid().ToString("N");
            // Opening the day file with FileShare.None keeps the writer out of it until the using
            // block ends.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                LogFormatter<LogEntry>.Write(LogEntryFactory.Create(LogType.Error, SystemLogID.SERVICE_START_FAIL, 7L, lost));
            }
            // After the lock is released, the line is still not in the file.
            Assert.DoesNotContain(lost, File.ReadAllText(file));
            // A null entry causes no exception.
            LogFormatter<LogEntry>.Write(null);
        }

        [Fact]
        public void MailSenderStore_KeepsOnlyCipherTextInTheFile()
        {
            string file = Path.Combine(BaseDir, "SYNC_EX_DATA", "SYNC_MAIL_SENDER.xml");
            EMailSenderObjectColl senders = new EMailSenderObjectColl();
            senders.Items.Add(new EMailSenderObject { LoginName = "a@mail.test", LoginPwd = "secret-A", ServerAddress = "smtp.mail.test" });
            senders.Items.Add(new EMailSenderObject { LoginName = "b@mail.test", LoginPwd = "secret-B" });
            // The process-wide manager; ReplaceSenders makes the given collection live and writes
            // the store file.
            MailSenderManager manager = ProgressHub<MailSenderManager>.Instance;
            manager.ReplaceSenders(senders);

            string xml = File.ReadAllText(file);
            // Neither a plain password nor a LoginPwd element reaches the file. Splitting on the
            // LoginPwd_EC tag gives one more part than there are tags, so a count of two means one
            // cipher element per sender.
            Assert.DoesNotContain("secret-", xml);
            Assert.DoesNotContain("<LoginPwd>", xml);
            Assert.Equal(2, xml.Split(new[] { "<LoginPwd_EC>" }, StringSplitOptions.None).Length - 1);
            // The live senders keep their plain passwords.
            Assert.Same(senders, manager.DataColl);
            Assert.Equal("secret-A", manager.FindByLoginName("a@mail.test").LoginPwd);

            // A second manager, made through its non-public constructor, reads the same file
            // without touching the shared instance.
            MailSenderManager fresh = (MailSenderManager)Activator.CreateInstance(typeof(MailSenderManager), true);
            Assert.True(fresh.LoadDataByXMLFile());
            // Loading turns the cipher text back into LoginPwd in file order and clears
            // LoginPwd_EC.
            Assert.Equal(new[] { "secret-A", "secret-B" }, fresh.DataColl.Items.Select(s => s.LoginPwd));
            Assert.All(fresh.DataColl.Items, s => Assert.Null(s.LoginPwd_EC));
            Assert.Equal("smtp.mail.test", fresh.FindByLoginName("a@mail.test").ServerAddress);
            Assert.Null(fresh.FindByLoginName("nobody@mail.test"));

            // Once wired, MailHandlers looks senders up in the shared manager and returns the same
            // object.
            ServiceConfig.WireCallbacks();
            Assert.Same(manager.FindByLoginName("b@mail.test"), ProgressHub<MailHandlers>.Instance.FindSenderByLogin("b@mail.test"));

            // A broken file is refused and leaves the loaded senders as they were.
            try
            {
                // A root element opened but never closed, which the loader must refuse.
                File.WriteAllText(file, "<EMailSenderObjectColl><Items>");
                Assert.False(fresh.LoadDataByXMLFile());
                Assert.Equal(2, fresh.DataColl.Items.Count);
            }
            finally
            {
                // Rewrites a valid file from the senders, so later tests and runs find one.
                manager.SaveData(senders);
            }
        }

        [Fact]
        public void TrafficSampler_CountsBytesPerSecondWhileSampling()
        {
            // Start works once per sampler; a second call throws while the sampler is active.
            TrafficSampler sampler = new TrafficSampler();
            Assert.True(sampler.Start());
            try
            {
                Assert.Throws<InvalidOperationException>(() => sampler.Start());
                TrafficSampler.BeginSampling();
                ServiceConfig.WireCallbacks();
                // Bytes arrive both directly and through MailHandlers' ReportTraffic, once
                // WireCallbacks has linked the two; both are counted.
                TrafficSampler.AddBytes(100);
                ProgressHub<MailHandlers>.Instance.ReportTraffic(50);
                Stopwatch watch = Stopwatch.StartNew();
                // Polls for up to two seconds, since the count may not be in the samples at once.
                while (TrafficSampler.GetSamples().Sum() != 150 && watch.ElapsedMilliseconds < 2000)
                {
                    Thread.Sleep(50);
                }
                Assert.Equal(150, TrafficSampler.GetSamples().Sum());
                // After more than a second, the window holds 60 samples.
                Thread.Sleep(1200);
                Assert.Equal(60, TrafficSampler.GetSamples().Length);

                Assert.True(TrafficSampler.EndSampling());
                // Bytes added after EndSampling are not counted, and once more than a second has
                // passed the sample window is empty.
                TrafficSampler.AddBytes(10);
                Thread.Sleep(1200);
                Assert.Empty(TrafficSampler.GetSamples());
                Assert.False(TrafficSampler.IsSampling());

                // Sampling begun and ended while the samples are read: a reader sees the whole window or none.
                int seen = 0;
                // Reads the sample length up to 20000 times and records the first length other
                // than 0 or 60, while the test thread turns sampling on and off for as long as the
                // reader runs.
                Thread reader = new Thread(() =>
                {
                    for (int i = 0; i < 20000 && seen == 0; i++)
                    {
                        int length = TrafficSampler.GetSamples().Length;
                        if (length != 0 && length != 60) seen = length;
                    }
                });
                reader.Start();
                while (reader.IsAlive)
                {
                    TrafficSampler.BeginSampling();
                    TrafficSampler.EndSampling();
                }
                Assert.Equal(0, seen);
            }
            finally
            {
                // Stops the sampler even when an assertion failed, so it is inactive for later
                // tests.
                sampler.Stop();
            }
            Assert.False(sampler.IsActive);
        }

        [Fact]
        public void CalendarHead_PaintsBackgroundBorderFillAndCentredTitle()
        {
            EnsureDisplay();
            // Each of the three style members gets its own colour, so the pixel checks below can
            // tell which one painted where.
            using (ctrCalendarHead head = new ctrCalendarHead { Width = 100, Height = 20, Title = "WWW", FillBrush = Brushes.Red })
            using (Bitmap bitmap = new Bitmap(100, 20))
            {
                head.Style.Brush_1 = Brushes.Blue;
                head.Style.Pen_0 = Pens.Lime;
                head.Style.Brush_0 = Brushes.Black;
                head.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 20));

                Func<int, int, int> at = (x, y) => bitmap.GetPixel(x, y).ToArgb();
                // Lime is expected on the outermost pixels, blue one pixel in and the red fill
                // from three pixels in, at both the top-left and bottom-right corners.
                Assert.Equal(Color.Lime.ToArgb(), at(0, 0));
                Assert.Equal(Color.Lime.ToArgb(), at(99, 19));
                Assert.Equal(Color.Blue.ToArgb(), at(1, 1));
                Assert.Equal(Color.Blue.ToArgb(), at(98, 18));
                Assert.Equal(Color.Red.ToArgb(), at(3, 3));
                Assert.Equal(Color.Red.ToArgb(), at(97, 17));

                int[] textColumns = Enumerable.Range(0, 100).Where(x => Enumerable.Range(0, 20).Any(y => bitmap.GetPixel(x, y).R < 100 && bitmap.GetPixel(x, y).B < 100)).ToArray();
                Assert.NotEmpty(textColumns);
                // The first and last columns found above must average 44 to 54, around the centre
                // of 49.5 for a 100-pixel width.
                Assert.InRange((textColumns.First() + textColumns.Last()) / 2, 44, 54);
            }
        }

        /// <summary>
        /// The C library's setenv; overwrite 1 replaces any value DISPLAY already has.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Lets only one caller at a time check DISPLAY and possibly start Xvfb.
        /// </summary>
        private static readonly object displayLock = new object();

        /// <summary>
        /// Windows Forms on Mono needs an X server: without DISPLAY, start Xvfb with a watcher that stops it
        /// once this process has ended.
        /// </summary>
        private static void EnsureDisplay()
        {
            lock (displayLock)
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                {
                    return;
                }
                // Xvfb writes its chosen display number to descriptor 3, which 3>&1 points at the
                // redirected standard output before Xvfb's own output goes to /dev/null. The loop
                // then checks this process's id every second with kill -0 and kills Xvfb once the
                // process is gone.
                string script = "Xvfb -displayfd 3 -nolisten tcp -screen 0 320x240x24 3>&1 >/dev/null 2>&1 & x=$!; while kill -0 "
                    + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $x";
                Process watcher = Process.Start(new ProcessStartInfo("sh", "-c \"" + script + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // The first line read is the display number, so a colon followed by it is the
                // DISPLAY value.
                setenv("DISPLAY", ":" + watcher.StandardOutput.ReadLine().Trim(), 1);
            }
        }
    }
}
