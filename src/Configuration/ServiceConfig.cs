/*
 * Reads service settings from appSettings once, when ServiceConfig is first used, and exposes them
 * as static readonly fields. A missing or unparsable value leaves the field at its declared
 * default. Field initializers run before the static constructor body, so parsed values overwrite
 * those defaults. WireCallbacks connects the MailHandlers delegates to the sender lookup in
 * MailSenderManager and to the byte counter in TrafficSampler.
 */
using System;
using System.Configuration;
using App.Models;
using MailCallbacks;
using MailSenders;
using TrafficMonitoring;

namespace Configuration
{
	public static class ServiceConfig
	{
		static ServiceConfig()
		{
			int tmpValue;

			// tmpValue is reused for each int setting. Only the autorun interval below is clamped;
			// any other parsed int, negative ones included, is stored as it is.
			if (int.TryParse(ConfigurationManager.AppSettings["CLIENTSERVICE_QUERY_TCP_PORT"], out tmpValue))
			{
				ClientServicePort = tmpValue;
			}

			if (int.TryParse(ConfigurationManager.AppSettings["THIRDPARTY_QUERY_TCP_PORT"], out tmpValue))
			{
				ThirdPartyPort = tmpValue;
			}

			long tmpBufferLen;
			if (long.TryParse(ConfigurationManager.AppSettings["CLIENTSERVICE_QUERY_MAX_BUFFER"], out tmpBufferLen))
			{
				QueryMaxBuffer = tmpBufferLen;
			}

			int tmpLockTime;
			if (int.TryParse(ConfigurationManager.AppSettings["TASKSCHEDULE_AUTORUN_INTERVAL"], out tmpLockTime))
			{
				// For example, "0" or "-5" becomes 1 and "30" stays 30; an unparsable value keeps
				// the default of 45.
				if (tmpLockTime < 1) //不得小于1秒
				{
					tmpLockTime = 1;
				}
				AutorunInterval = tmpLockTime;
			}

			if (int.TryParse(ConfigurationManager.AppSettings["CLIENTSERVICE_QUERY_DB_TIMEOUT"], out tmpValue))
			{
				QueryDbTimeout = tmpValue;
			}

			int retryTimes;
			if (int.TryParse(ConfigurationManager.AppSettings["SYNCSERVICE_CONNECT_RETRY_COUNT"], out retryTimes))
			{
				SyncConnectRetryCount = retryTimes;
			}

			int tmpDelayTime;
			if(int.TryParse(ConfigurationManager.AppSettings["SYNCSERVICE_TIMER_INTERVAL"], out tmpDelayTime))
			{
				SyncTimerInterval = tmpDelayTime;
			}

			//自定义功能1
			CustomFunctionKey = ConfigurationManager.AppSettings["CUSTOM_FUNCTION_F1"];

			bool bTmp = false;
			// bool.TryParse accepts "true" or "false" in any letter case; any other text keeps the
			// default of false.
			if (bool.TryParse(ConfigurationManager.AppSettings["ALLOW_REMOTE_ACCESS"], out bTmp) == true)
			{
				AllowRemoteAccess = bTmp;
			}
		}

		public static readonly int AutorunInterval = 45;	//任务检测时间间隔
		/// <summary>
		/// 20 * 1024 * 1024 is computed as an int, giving 20,971,520, and is then widened to long.
		/// </summary>
		public static readonly long QueryMaxBuffer = 20 * 1024 * 1024;	//20M 内存数量
		public static readonly int ClientServicePort = 9004;//客户端前置机服务监听端口
		public static readonly int ThirdPartyPort = 9001;//第三方前置机服务监听端口
		public static readonly int QueryDbTimeout = 15; //数据库执行超时
		public static readonly int SyncConnectRetryCount = 3;	//断开连接后重试次数
		public static readonly int SyncTimerInterval = 30;        //定时器时间间隔
        /// <summary>
        /// The static constructor assigns this without a TryParse guard, so a missing
        /// CUSTOM_FUNCTION_F1 key leaves null rather than "0".
        /// </summary>
        public static readonly string CustomFunctionKey = "0"; //特殊功能控制
		public static readonly bool AllowRemoteAccess = false; //允许远程访问

		/// <summary>
		/// Must run before any code invokes MailHandlers.FindSenderByLogin or ReportTraffic, since
		/// both fields stay null until assigned here. Reported byte counts only accumulate while
		/// TrafficSampler is sampling.
		/// </summary>
		public static void WireCallbacks()
		{
			ProgressHub<MailHandlers>.Instance.FindSenderByLogin = new Func<string, TorlaLia.DevFrameworkLib.ExtendData.Entity.EMailSenderObject>(ProgressHub<MailSenderManager>.Instance.FindByLoginName);
			ProgressHub<MailHandlers>.Instance.ReportTraffic = new Action<long>(TrafficSampler.AddBytes);
		}
	}
}
