/*
 * Holds two delegate fields, set by ServiceConfig.WireCallbacks, through which mail code finds
 * senders and reports traffic.
 */
using System;
using App.Models;
using TorlaLia.DevFrameworkLib.ExtendData.Entity;

namespace MailCallbacks
{
	public sealed class MailHandlers : ProgressHub<MailHandlers>
	{
		public Func<string, EMailSenderObject> FindSenderByLogin;

		public Action<long> ReportTraffic;

		public MailHandlers()
		{
		}
	}
}
