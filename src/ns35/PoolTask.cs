using System;
using System.Threading;
using App.Models;
using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;

namespace ns35
{
	/// <summary>
	/// A job run by TaskPool on a thread of its own. The pool drives its run state: IsRun, then IsSucc, IsErr
	/// or IsAbort (cancelled), calling OnStateChanged after each change.
	/// </summary>
	public abstract class PoolTask
	{
		private long taskId;
		private volatile SyncState syncState = SyncState.IsWait;
		private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
		private volatile bool isFinished;

		/// <summary>
		/// Taken by ClearStatInfo and OnStateChanged.
		/// </summary>
		protected readonly SyncLock gclass63_0 = new SyncLock();

		/// <summary>
		/// The pool's Contains and Stop look jobs up by this id.
		/// </summary>
		public long TaskId
		{
			get { return this.taskId; }
			set { this.taskId = value; }
		}

		/// <summary>
		/// The run state; set only by the pool.
		/// </summary>
		public SyncState SyncState_0
		{
			get { return this.syncState; }
		}

		/// <summary>
		/// Cancelled by TaskPool.Stop; one per job, and a job runs once.
		/// </summary>
		public CancellationTokenSource CancellationTokenSource_0
		{
			get { return this.cancellationTokenSource; }
		}

		internal bool IsFinished
		{
			get { return this.isFinished; }
		}

		public abstract bool OnWork();

		protected virtual void ClearStatInfo()
		{
		}

		protected virtual void OnStateChanged()
		{
		}

		/// <summary>
		/// The run cycle, on the pool's thread. Never throws.
		/// </summary>
		internal void Run()
		{
			try
			{
				this.ChangeState(SyncState.IsRun);
				bool success = false;
				try
				{
					success = this.OnWork();
				}
				catch (Exception ex)
				{
					ExceptionLogger.HandlerException(ex);
				}
				if (this.cancellationTokenSource.IsCancellationRequested)
				{
					this.ChangeState(SyncState.IsAbort);
				}
				else
				{
					this.ChangeState(success ? SyncState.IsSucc : SyncState.IsErr);
				}
			}
			finally
			{
				this.isFinished = true;
			}
		}

		private void ChangeState(SyncState state)
		{
			this.syncState = state;
			try
			{
				this.OnStateChanged();
			}
			catch (Exception ex)
			{
				ExceptionLogger.HandlerException(ex);
			}
		}
	}
}
