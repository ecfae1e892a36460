using System;
using System.Collections.Generic;

namespace ns42
{
    /// <summary>
    /// The global lock of the sync projects (Other_UseXLock): an in-process lock by key. Projects
    /// holding the same key never run at the same time. A null or empty key is always free.
    /// </summary>
    public sealed class XLockHolder : IDisposable
    {
        private static readonly HashSet<string> heldKeys = new HashSet<string>(StringComparer.Ordinal);

        private readonly string key;
        private bool isHeld;

        public XLockHolder(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// Tries to take the lock without waiting; true when this holder has it.
        /// </summary>
        public bool method_0()
        {
            if (string.IsNullOrEmpty(this.key))
            {
                return true;
            }
            lock (heldKeys)
            {
                if (!this.isHeld)
                {
                    this.isHeld = heldKeys.Add(this.key);
                }
                return this.isHeld;
            }
        }

        public void Dispose()
        {
            lock (heldKeys)
            {
                if (this.isHeld)
                {
                    heldKeys.Remove(this.key);
                    this.isHeld = false;
                }
            }
        }
    }
}
