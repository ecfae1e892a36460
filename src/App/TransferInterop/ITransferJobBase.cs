/*
 * COM interface with the same six operations as the first six of ITransferJob under Base-suffixed
 * names; vtable order, not the names, decides which native method runs.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [Guid("79EAC9E3-BAF9-11CE-8C82-00AA004BA90B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITransferJobBase
    {
        void AddFileBase([MarshalAs(UnmanagedType.LPWStr)] string url, ITransferNotify notify, ITransferFileInfo fileInfo, uint flags, uint reserved);
        void GetProgressBase(ref JobProgress progress);
        void SetPriorityBase(int priority, uint reserved);
        void SetNotifyBase(uint flags);
        void ResumeBase();
        void SuspendBase();
    }
}
