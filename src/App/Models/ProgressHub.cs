using System;

namespace App.Models
{
    /// <summary>
    /// One shared instance per derived type, made on first use (the constructor may be protected).
    /// </summary>
    public abstract class ProgressHub<T> where T : class
    {
        private static readonly object instanceLock = new object();

        private static volatile T instance;

        /// <summary>
        /// Per-instance lock of the hub's state.
        /// </summary>
        protected readonly SyncLock syncRoot = new SyncLock();

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                        {
                            instance = (T)Activator.CreateInstance(typeof(T), true);
                        }
                    }
                }
                return instance;
            }
        }

        protected ProgressHub()
        {
        }
    }
}
