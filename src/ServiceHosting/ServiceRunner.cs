/*
 * Brings the sync service up and takes it down. Start runs logging, mail data, config callbacks,
 * traffic sampling, the scheduler, the database sync projects and two net.tcp hosts, in that
 * order. Stop undoes them with the hosts first. The fields carry what Start built over to Stop,
 * which skips any field left null because its step threw. The scheduler is a timer whose callback
 * runs at most one SyncProjectTask pass at a time.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using App.Models;
using Configuration;
using LogMessageMapping;
using MailSenders;
using ns37;
using ns69;
using ProjectSync;
using SyncNavigator.ProjectSync;
using ThirdPartyQuery;
using TorlaLia.SyncNavigator.CommLib.ClientQuery.SyncService.SyncDB;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TrafficMonitoring;

namespace ServiceHosting
{
    /// <summary>
    /// Starts the service's modules in order, and stops them services first. A module that fails to start is
    /// logged and the rest go on.
    /// </summary>
    public class ServiceRunner
    {
        /// <summary>
        /// Assigned before its try block, so it is set even when starting fails; Stop stops it only
        /// while IsActive.
        /// </summary>
        private TrafficSampler sampler;
        private Timer schedulerTimer;
        /// <summary>
        /// 0 when idle, 1 while a scheduler pass runs; it is changed only through Interlocked so
        /// overlapping timer callbacks agree on one owner.
        /// </summary>
        private int schedulerBusy;
        /// <summary>
        /// Null when OpenHost threw; CloseHost skips null hosts.
        /// </summary>
        private ServiceHost clientHost;
        private ServiceHost thirdPartyHost;

        /// <summary>
        /// Every log line from this class goes through here, so each entry is timestamped at the
        /// moment of the call.
        /// </summary>
        private static void Log(LogType type, SystemLogID id, long sourceId, params string[] datas)
        {
            LogFormatter<LogEntry>.Write(LogEntryFactory.Create(type, id, sourceId, datas));
        }

        public void Start()
        {
            Log(LogType.Info, SystemLogID.SERVICE_STARTING, 1L);
            // A store logs its own read failure; the project and schedule stores are read by ReloadTaskList below.
            ProgressHub<MailSenderManager>.Instance.LoadDataByXMLFile();
            ServiceConfig.WireCallbacks();

            sampler = new TrafficSampler();
            try
            {
                // The instance starts only when enabled, but the static BeginSampling runs either
                // way; a throw from either is logged under the sampler's ServiceId.
                if (sampler.IsEnabled())
                    sampler.Start();
                TrafficSampler.BeginSampling();
            }
            catch (Exception ex)
            {
                Log(LogType.Error, SystemLogID.SERVICE_START_FAIL_MODULE, sampler.ServiceId, ex.Message);
            }

            // An expired license only raises an alert; startup continues.
            if (SyncRuntimeOptions.IsLicenseExpired)
                Log(LogType.Alert, SystemLogID.SERVICE_LICENSE_IS_EXPIRED_DBSYNC, 1L);

            try
            {
                SyncProjectTask task = ProgressHub<SyncProjectTask>.Instance;
                // The task list is loaded before the timer exists, so no pass can run on an empty
                // list.
                task.ReloadTaskList();
                task.LoadMonitorTask();
                // The period is the IsDue window, so each planned time fires once.
                int period = Math.Max(1, ServiceConfig.SyncTimerInterval) * 1000;
                // The task is passed as the timer state, and RunSchedulerPass casts it back.
                schedulerTimer = new Timer(RunSchedulerPass, task, period, period);
            }
            catch (Exception ex)
            {
                Log(LogType.Error, SystemLogID.SERVICE_INIT_FAIL_MODULE, 1L, ex.Message);
            }

            SyncService2 dbProjects = ProgressHub<SyncService2>.Instance;
            // Sync starts only when Initialize reports true; a false result is not logged here.
            if (dbProjects.Initialize())
                dbProjects.StartSync();

            try
            {
                // If the port cannot be opened, Open throws and clientHost stays null.
                clientHost = OpenHost(new SyncTransferInvokeService(), typeof(ISyncTransferInvokeManager), ServiceConfig.ClientServicePort);
            }
            catch (Exception ex)
            {
                Log(LogType.Error, SystemLogID.SERVICE_START_FAIL_CLIENTSERVICE_PORT, 1L, ServiceConfig.ClientServicePort.ToString(), ex.Message);
            }
            try
            {
                thirdPartyHost = OpenHost(new ThirdPartyQueryService(), typeof(IThirdPartyQuery), ServiceConfig.ThirdPartyPort);
            }
            catch (Exception ex)
            {
                Log(LogType.Error, SystemLogID.SERVICE_START_FAIL, 1L, ex.Message);
            }
            // Logged even when some modules above failed.
            Log(LogType.Info, SystemLogID.SERVICE_STARED, 1L);
        }

        private void RunSchedulerPass(object state)
        {
            // A pass still running makes the next tick skip.
            if (Interlocked.Exchange(ref schedulerBusy, 1) == 1)
                return;
            try
            {
                ((SyncProjectTask)state).RunWork();
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionLogger because an unhandled exception on a
                // timer thread would end the process.
                ExceptionLogger.HandlerException(ex);
            }
            finally
            {
                // The flag is reset even after a failure, so later ticks still run passes.
                Interlocked.Exchange(ref schedulerBusy, 0);
            }
        }

        /// <summary>
        /// net.tcp://host:port/ContractName; host 127.0.0.1, or localhost when remote access is allowed.
        /// </summary>
        public static string Address(Type contract, int port)
        {
            string host = ServiceConfig.AllowRemoteAccess ? "localhost" : "127.0.0.1";
            return "net.tcp://" + host + ":" + port + "/" + contract.Name;
        }

        /// <summary>
        /// The binding of both services, for their clients too: net.tcp with no security, messages up to
        /// QueryMaxBuffer, and no transaction flow (Mono's transaction channels leave their TransactionScope as the
        /// ambient transaction of the threads they run on, which database connections would then join).
        /// </summary>
        public static Binding CreateBinding()
        {
            NetTcpBinding tcp = new NetTcpBinding(SecurityMode.None);
            tcp.MaxReceivedMessageSize = ServiceConfig.QueryMaxBuffer;
            tcp.MaxBufferPoolSize = ServiceConfig.QueryMaxBuffer;
            // MaxBufferSize is an int, so a larger QueryMaxBuffer is clamped; for example,
            // 3000000000 becomes 2147483647.
            tcp.MaxBufferSize = (int)Math.Min(int.MaxValue, ServiceConfig.QueryMaxBuffer);
            tcp.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            CustomBinding binding = new CustomBinding();
            // NetTcpBinding's elements are copied in their own order, with the transport last as
            // WCF requires; only the transaction-flow element is dropped.
            foreach (BindingElement element in tcp.CreateBindingElements())
            {
                if (!(element is TransactionFlowBindingElement))
                    binding.Elements.Add(element);
            }
            return binding;
        }

        public static ServiceHost OpenHost(object service, Type contract, int port)
        {
            ServiceHost serviceHost = new ServiceHost(service);
            // Each host gets a single endpoint, and each call to CreateBinding gives it a fresh
            // binding.
            serviceHost.AddServiceEndpoint(contract, CreateBinding(), Address(contract, port));
            // Open throws on failure before the host is returned, so the caller's field is not
            // assigned.
            serviceHost.Open();
            return serviceHost;
        }

        public void Stop()
        {
            Log(LogType.Info, SystemLogID.SERVICE_STOPING, 1L);
            // The hosts close first, so no client call can start new work while the scheduler and
            // the sync projects stop.
            CloseHost(clientHost);
            CloseHost(thirdPartyHost);
            // Null when scheduler setup threw before the timer was created.
            if (schedulerTimer != null)
                schedulerTimer.Dispose();
            ProgressHub<SyncProjectTask>.Instance.StopAllRunning();
            SyncService2 dbProjects = ProgressHub<SyncService2>.Instance;
            dbProjects.StopSync();
            ((IDisposable)dbProjects).Dispose();
            TrafficSampler.EndSampling();
            // Null only when Start never ran.
            if (sampler != null && sampler.IsActive)
                sampler.Stop();
            Log(LogType.Info, SystemLogID.SERVICE_STOPED, 1L);
        }

        private static void CloseHost(ServiceHost serviceHost)
        {
            if (serviceHost == null)
                return;
            try
            {
                // Close shuts down in order; if it throws, for example on a faulted host, Abort
                // tears the host down at once.
                serviceHost.Close();
            }
            catch
            {
                serviceHost.Abort();
            }
        }
    }
}
