using System;
using App.Levels;
using TorlaLia.DevFrameworkLib.TaskSchedule.Entity;

namespace ns31
{
	/// <summary>
	/// The calendar of a schedule: once at RunTime, daily at RunTime's time of day, or weekly on the chosen
	/// Weekdays at that time.
	/// </summary>
	public static class TaskScheduleHelper
	{
		/// <summary>
		/// True when a planned time of the schedule lies in the last windowSeconds (up to now). The timer
		/// passes its own period as the window, so each planned time fires on exactly one pass.
		/// </summary>
		public static bool IsDue(TaskScheduleObject schedule, int windowSeconds)
		{
			if (schedule == null || !schedule.IsUsed || schedule.IsExpired)
			{
				return false;
			}
			DateTime now = DateTime.Now;
			DateTime? planned = FindPlannedTime(schedule, now, false);
			return planned.HasValue && planned.Value > now.AddSeconds(-windowSeconds);
		}

		/// <summary>
		/// True when time has come and is no more than the given minutes ago.
		/// </summary>
		public static bool IsMinutesLater(DateTime time, int minutes)
		{
			DateTime now = DateTime.Now;
			return now >= time && (now - time).TotalMinutes <= minutes;
		}

		/// <summary>
		/// Sets NextTime to the next planned time (null when there is none) and IsExpired when a once-schedule's
		/// time has passed.
		/// </summary>
		public static void smethod_7(TaskScheduleObject schedule)
		{
			DateTime now = DateTime.Now;
			schedule.NextTime = FindPlannedTime(schedule, now, true);
			schedule.IsExpired = schedule.CheckType == TaskScheduleCheckType.Once && schedule.RunTime <= now;
		}

		/// <summary>
		/// The first planned time after now (next) or the last one up to now (not next).
		/// </summary>
		private static DateTime? FindPlannedTime(TaskScheduleObject schedule, DateTime now, bool next)
		{
			if (schedule.CheckType == TaskScheduleCheckType.Once)
			{
				if (next ? schedule.RunTime > now : schedule.RunTime <= now)
				{
					return schedule.RunTime;
				}
				return null;
			}
			for (int i = 0; i <= 7; i++)
			{
				DateTime time = now.Date.AddDays(next ? i : -i) + schedule.RunTime.TimeOfDay;
				if ((next ? time > now : time <= now)
					&& (schedule.CheckType == TaskScheduleCheckType.Daily
						|| (schedule.Weekdays != null && schedule.Weekdays.Contains((Weekday)time.DayOfWeek))))
				{
					return time;
				}
			}
			return null;
		}
	}
}
