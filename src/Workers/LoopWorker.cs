/*
 * Runs subclass work on one background thread, started by one of two methods. StartThread calls
 * OnStartOnce a single time. StartThreadWithPriority repeats a sleep followed by OnStartCircle for
 * as long as _started stays true. Stop clears _started and waits for the thread to finish,
 * aborting it if it is still running. _started blocks a second start until the thread ends or Stop
 * is called.
 */
using System;
using System.Threading;
using App.Models;


namespace Workers
{
    /// <summary>
    /// 启动的线程无使用方式
    /// </summary>
    public abstract class LoopWorker : WorkerBase
    {


        /// <summary>
        /// 通常用来给子类判断本线程是否已经启动
        /// </summary>
        public bool IsActive
        {
            get 
            {
                // While Stop is waiting for the thread, this getter blocks, because Stop holds the
                // same lock.
                lock (lockObject)
                {
                    return _started;
                }
            }
        }

        /// <summary>
        /// 启动子线程睡眠时间,默认为500ms。可以在Start方法中指定其他睡眠时间
        /// </summary>        
        protected const int DefaultSleepTime = 500;


        /// <summary>
        /// 等待线程结束的最大次数
        /// </summary>
        private const int TotalWaitCount = 80;

        /// <summary>
        /// 线程实例
        /// </summary>
        private Thread methodInvoker;

        //子线程是否正在运行标志
        private volatile bool _started;

        /// <summary>
        /// 启动线程,仅执行一次
        /// </summary>
        protected void StartThread()
        {
            lock (lockObject)
            {

                // A second start throws while a thread is marked running. Call Stop first, or wait
                // for RunOnce to finish.
                if (_started)
                {
                    throw new InvalidOperationException("错误:Start方法已经调用。在Stop调用之前不能再使用此方法");
                }

                _started = true;

                methodInvoker = new Thread(RunOnce);
                // As a background thread, it does not keep the process alive on exit.
                methodInvoker.IsBackground = true;
                methodInvoker.Start();
            }
        }

        /// <summary>
        /// Clearing _started after OnStartOnce returns makes IsActive false and allows StartThread
        /// to be called again.
        /// </summary>
        private void RunOnce()
        {
            //启动一次
            OnStartOnce();

            //停止线程
            _started = false;
        }


        /// <summary>
        /// 启动线程
        /// </summary>
        /// <param name="sleepTime">线程执行方法睡眠时间</param>
        protected void StartThreadWithPriority(int sleepTime = DefaultSleepTime, ThreadPriority threadPriority = ThreadPriority.Normal)
        {



            lock (lockObject)
            {

                if (_started)
                {
                    throw new InvalidOperationException("错误:Start方法已经调用。在Stop调用之前不能再使用此方法");
                }

                _started = true;

                // The flag is checked only after each sleep plus OnStartCircle, so the thread
                // notices a stop after at most one sleepTime plus one round of work.
                methodInvoker = new Thread(
                    () =>
                    {
                        //继续循环
                        while (this._started)
                        {

                            //睡眠一段时间
                            Thread.Sleep(sleepTime);
                            //启动循环
                            OnStartCircle();


                        }

                        //停止线程
                        _started = false;
                    });




                methodInvoker.IsBackground = true;
                //优先级设置
                methodInvoker.Priority = threadPriority;
                methodInvoker.Start();


            }
        }

        /// <summary>
        /// 处理一次线程,仅执行一次
        /// </summary>
        protected virtual void OnStartOnce()
        {
        }


        /// <summary>
        /// 每个回合覆盖本方法
        /// </summary>
        protected virtual void OnStartCircle()
        {
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public override void Stop()
        {
            // The wait runs while lockObject is held, so other locked members wait until Stop
            // returns.
            lock (lockObject)
            {
                //通知线程中止
                _started = false;
                //线程是否已自行结束
                bool isCoercion = false;

                //等待线程的结束
                if (methodInvoker != null && methodInvoker.IsAlive)
                {
                    // Polls IsAlive up to 80 times with a 500 ms pause each time, for up to about
                    // 40 seconds in total. isCoercion becomes true only when the thread has ended
                    // by itself within that time.
                    for (int i = 0; i < TotalWaitCount; i++)
                    {
                        if (!methodInvoker.IsAlive)
                        {
                            isCoercion = true;
                            break; //已经结束
                        }

                        //等待结束
                        System.Threading.Thread.Sleep(DefaultSleepTime);
                    }


                    if (!isCoercion)
                    {
                        //强行停止线程的工作
                        try
                        {
                            // This is reached only when the thread is still alive after the full
                            // wait. Exceptions from Abort are caught: ThreadAbortException is
                            // ignored and any other exception is passed to ExceptionLogger.
                            methodInvoker.Abort();
                        }
                        catch (ThreadAbortException)
                        {
                        }
                        catch (Exception ex)
                        {
                            //记录异常信息
                            ExceptionLogger.HandlerException(ex);
                        }
                    }
                }

                // Clearing the reference lets a later Stop skip the wait. After Stop, StartThread
                // or StartThreadWithPriority may create a new thread.
                methodInvoker = null;
            }
        }


        protected LoopWorker()
        {

        }

    }
}
