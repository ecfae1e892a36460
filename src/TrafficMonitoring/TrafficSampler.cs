/*
 * Measures traffic per interval. AddBytes accumulates a byte total, and the worker thread moves
 * that total into a fixed-length history queue about once a second, then resets it. BeginSampling
 * and EndSampling switch the accumulation on and off and reset the state. GetSamples reads the
 * history. lockObject2 guards the counter and the queue; lockObject1 serializes the start and stop
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using App.Models;
using Workers;


namespace TrafficMonitoring
{
	/// <summary>
	/// 数据共用资源管理
	/// </summary>
	public class TrafficSampler : LoopWorker
	{
		/// <summary>
		/// Sleep time in milliseconds between OnStartCircle calls.
		/// </summary>
		private const int TotalTimerInterval = 1000;
		/// <summary>
		/// The history keeps at most this many samples, which is about one minute at one sample per
		/// second.
		/// </summary>
		private const int QueueMAXCount = 60;

		/// <summary>
		/// 锁对象
		/// </summary>
		private static readonly SyncLock lockObject1 = new SyncLock();
		private static volatile bool isRunning;

		/// <summary>
		/// 锁对象
		/// </summary>
		private static readonly SyncLock lockObject2 = new SyncLock();
		private static long sumPackSize;
		private static Queue<long> statQueue;

		static TrafficSampler()
		{
			sumPackSize = 0;
			statQueue = new Queue<long>(QueueMAXCount);
		}

		public TrafficSampler()
		{
		}

		public override bool IsEnabled()
		{
			return true;
		}

		public override long ServiceId
		{
			get { return 201L; }
		}

		public override bool Start()
		{
			// The thread loops for the whole life of the worker. Whether a sample is recorded
			// depends only on isRunning.
			StartThreadWithPriority(TotalTimerInterval, ThreadPriority.Normal);

			return true;
		}

		public override void Stop()
		{
			base.Stop();
		}

		/// <summary>
		/// 增加收发的长度
		/// </summary>
		public static void AddBytes(long size)
		{
			// The unlocked check skips the lock while sampling is off. The second check inside the
			// lock drops bytes that arrive just as EndSampling runs.
			if (isRunning)
			{
				lock (lockObject2)
				{
					if (isRunning)
					{
						sumPackSize += size;
					}
				}
			}

		}

		#region 控制Timer的运行的方法

		/// <summary>
		/// 返回Timer是否还在运行
		/// </summary>
		/// <returns></returns>
		public static bool IsSampling()
		{
			return isRunning;
		}

		/// <summary>
		/// 启动Timer的工作
		/// </summary>
		public static bool BeginSampling()
		{
			// Begin and End take the locks in the same order, lockObject1 then lockObject2, so the
			// two calls cannot deadlock each other.
			lock (lockObject1)
			lock (lockObject2)
			{
				if (!isRunning)
				{
					sumPackSize = 0;
					statQueue.Clear();
					// Pre-filling with 60 zeros means GetSamples returns exactly 60 values while
					// sampling is on.
					for (int i = 0; i < QueueMAXCount; i++)
					{
						statQueue.Enqueue(0);
					}
					isRunning = true;

					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 停止Timer的工作
		/// </summary>
		public static bool EndSampling()
		{
			lock (lockObject1)
			lock (lockObject2)
			{
				if (isRunning)
				{
					sumPackSize = 0;
					// After stopping, GetSamples returns an empty array until sampling starts
					// again.
					statQueue.Clear();
					isRunning = false;
					return true;
				}
				return false;
			}
		}

		#endregion

		#region Properties

		public static long[] GetSamples()
		{
			lock (lockObject2)
			{
				// The returned array is a snapshot, ordered oldest to newest.
				return statQueue.ToArray();
			}

		}

		protected override void OnStartCircle()
		{
			lock (lockObject2)
			{
				if (isRunning)
				{
					//记录每次循环时的包大小
					if (statQueue.Count + 1 > QueueMAXCount)
					{
						// The queue is kept at 60 entries: the oldest sample is dropped before the
						// newest is added.
						statQueue.Dequeue();
					}
					// For example, AddBytes(500) and AddBytes(300) within one interval enqueue
					// 800, and the counter then restarts at 0.
					statQueue.Enqueue(sumPackSize);

					//重置包大小
					sumPackSize = 0;
				}
			}
		}

		#endregion

	}
}
