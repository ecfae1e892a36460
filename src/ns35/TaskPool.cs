using System;
using System.Collections.Generic;
using System.Threading;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;

namespace ns35
{
	/// <summary>
	/// Runs queued jobs, each on a thread of its own, at most MaxLimit at once, in the order they were queued.
	/// Callers hold the scheduler's lock while calling in, and a running job may take that lock too, so
	/// nothing here waits for a job.
	/// </summary>
	public class TaskPool<T> where T : PoolTask
	{
		private readonly object poolLock = new object();
		private readonly List<T> queue = new List<T>();
		private readonly List<T> running = new List<T>();
		private readonly int maxLimit = Math.Max(2, Environment.ProcessorCount);

		public int QueueCount
		{
			get { lock (this.poolLock) { return this.queue.Count; } }
		}

		public int MaxLimit
		{
			get { return this.maxLimit; }
		}

		public int RunCount
		{
			get { lock (this.poolLock) { this.DropFinished(); return this.running.Count; } }
		}

		/// <summary>
		/// No free slot: a job queued now would wait.
		/// </summary>
		public bool IsLimited
		{
			get { lock (this.poolLock) { this.DropFinished(); return this.running.Count + this.queue.Count >= this.maxLimit; } }
		}

		/// <summary>
		/// Drops finished jobs and starts queued ones while a slot is free. The callers pass true before a
		/// look-up and false at the end of a pass; both do the same here.
		/// </summary>
		public void Refresh(bool flag)
		{
			lock (this.poolLock)
			{
				this.Dispatch();
			}
		}

		/// <summary>
		/// Queued or still running.
		/// </summary>
		public bool Contains(long taskId)
		{
			lock (this.poolLock)
			{
				this.DropFinished();
				return this.Find(this.queue, taskId) != null || this.Find(this.running, taskId) != null;
			}
		}

		/// <summary>
		/// Queues the job and starts it at once if a slot is free.
		/// </summary>
		public void Enqueue(T task)
		{
			lock (this.poolLock)
			{
				this.queue.Add(task);
				this.Dispatch();
			}
		}

		/// <summary>
		/// A queued job is taken out of the queue, a running one is cancelled (without waiting for it).
		/// </summary>
		public SyncInvokeResultCode Stop(long taskId)
		{
			lock (this.poolLock)
			{
				this.DropFinished();
				T task = this.Find(this.queue, taskId);
				if (task != null)
				{
					this.queue.Remove(task);
					return SyncInvokeResultCode.SUCC;
				}
				task = this.Find(this.running, taskId);
				if (task != null)
				{
					task.CancellationTokenSource_0.Cancel();
					return SyncInvokeResultCode.SUCC;
				}
				return SyncInvokeResultCode.OBJ_NOT_FOUND;
			}
		}

		private T Find(List<T> list, long taskId)
		{
			foreach (T task in list)
			{
				if (task.TaskId == taskId)
				{
					return task;
				}
			}
			return null;
		}

		private void DropFinished()
		{
			this.running.RemoveAll(t => t.IsFinished);
		}

		private void Dispatch()
		{
			this.DropFinished();
			while (this.queue.Count > 0 && this.running.Count < this.maxLimit)
			{
				T task = this.queue[0];
				this.queue.RemoveAt(0);
				this.running.Add(task);
				Thread thread = new Thread(() => this.RunTask(task));
				thread.IsBackground = true;
				thread.Name = "PoolTask " + task.TaskId;
				thread.Start();
			}
		}

		private void RunTask(T task)
		{
			task.Run();
			lock (this.poolLock)
			{
				this.running.Remove(task);
				this.Dispatch();
			}
		}
	}
}
