/*
 * COM interface for queuing, renaming, deleting and replacing files in a job; every method uses
 * PreserveSig, so each returns its raw HRESULT as a uint that callers must check.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [ComVisible(true), Guid("79eac9ec-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITransferJobAdvanced
    {
        /// <summary>
        /// buffer and size describe memory the caller supplies, and written reports how much of it
        /// was filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint EnqueueFile([MarshalAs(UnmanagedType.LPWStr)] string url, TransferMode mode, uint flags, IntPtr buffer, uint size, out uint written, uint reserved);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint RenameFile([MarshalAs(UnmanagedType.LPWStr)] string source, [MarshalAs(UnmanagedType.LPWStr)] string target, uint flags, IntPtr buffer, uint size,
                      out uint written, uint reserved);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint DeleteFile([MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second, uint flags);
        /// <summary>
        /// Unlike the others, written is ref here, so C# requires it to be assigned before the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ReplaceFile([MarshalAs(UnmanagedType.LPWStr)] string url, TransferFlagKind kind, uint flags, IntPtr buffer, uint size, ref uint written, uint reserved);
    }

}
