/*
 * Maps a log entry's type to a small status icon and turns a log entry into display text.
 * FormatMessage picks a message resolver by server log type, then fills "{0}"-style placeholders
 * from the entry's Datas array. The static constructor loads the icons once, so GetIcon hands back
 * the same shared Image instances on every call.
 */
using System;
using System.Drawing;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.ExecLib.LogService.Resource;

namespace LogMessageMapping
{
	public static class LogPresentation
	{
		private static Image infoIcon;

		private static Image alertIcon;

		private static Image errorIcon;

		private static Image unknownIcon;

		public static Image GetIcon(LogType logType)
		{
			switch (logType)
			{
			case LogType.Info:
				return infoIcon;
			case LogType.Alert:
				return alertIcon;
			// CerError and Error share the stop icon. Any type not listed here gets the question
			// icon.
			case LogType.CerError:
			case LogType.Error:
				return errorIcon;
			default:
				return unknownIcon;
			}
		}

		public static string FormatMessage(LogInfo logInfo, ServerLogType serverLogType)
		{
			string text = null;
			switch (serverLogType)
			{
			case ServerLogType.SystemLog:
				text = SystemLogMessageResolver.GetMessage(logInfo);
				break;
			case ServerLogType.AdminLog:
				text = AdminLogMessageResolver.GetMessage(logInfo);
				break;
			case ServerLogType.DBSyncLog:
				text = DbSyncLogMessageResolver.GetMessage(logInfo);
				break;
			}
			// Formatting is skipped when no resolver matched (text stays null), when the template
			// has no "{0}", or when Datas is null or empty. In those cases the template comes back
			// unchanged.
			if (text != null && text.IndexOf("{0}") >= 0 && logInfo.Datas != null && logInfo.Datas.Length > 0)
			{
				try
				{
					return string.Format(text, logInfo.Datas);
				}
				catch
				{
					// If string.Format throws, for example on a template with "{1}" when Datas
					// holds one item, the raw template is shown.
					return text;
				}
			}
			return text;
		}

		static LogPresentation()
		{
			infoIcon = resLogInfoIcon.InfoS;
			alertIcon = resLogInfoIcon.AlertS;
			errorIcon = resLogInfoIcon.StopS;
			unknownIcon = resLogInfoIcon.QuestionS;
		}
	}
}
