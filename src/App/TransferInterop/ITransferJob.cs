/*
 * COM interface for one transfer job: adding files with a notify sink and file info, reading
 * progress, setting priority and notify flags, and suspending, resuming and completing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [ComVisible(true), Guid("79eac9e4-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITransferJob
    {
        void AddFile([MarshalAs(UnmanagedType.LPWStr)] string url, ITransferNotify notify, ITransferFileInfo fileInfo, uint flags, uint reserved);
        void GetProgress(ref JobProgress progress);
        void SetPriority(int priority, uint reserved);
        void SetNotifyFlags(uint flags);
        void Resume();
        void Suspend();

        /// <summary>
        /// PreserveSig returns the raw HRESULT as a uint instead of throwing, so callers must check
        /// it; read reports how much of buffer was filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetFileStatus(IntPtr buffer, uint size, out uint read);
        void QueryRange(ValueHolder64 offset, uint origin, out ULongValueHolder length);
        void SetMinimumRetry(uint count);
        void Complete();
    }
}
