using System;
using System.Collections.Generic;

namespace ns42
{
    /// <summary>
    /// The global lock of Other_UseXLock: an in-process lock by key; a null key never blocks.
    /// Smallest working form for DbSyncWorker; [engine-options] owns it.
    /// </summary>
    internal sealed class XLockHolder : IDisposable
    {
        private static readonly HashSet<string> heldKeys = new HashSet<string>();
        private readonly string key;
        private bool owned;

        public XLockHolder(string key)
        {
            this.key = key;
        }

        /// <summary>Tries to take the lock; true when it is held (or no key is given).</summary>
        public bool method_0()
        {
            if (this.key == null) return true;
            lock (heldKeys)
            {
                if (!this.owned) this.owned = heldKeys.Add(this.key);
                return this.owned;
            }
        }

        public void Dispose()
        {
            if (!this.owned) return;
            lock (heldKeys)
            {
                heldKeys.Remove(this.key);
                this.owned = false;
            }
        }
    }
}
