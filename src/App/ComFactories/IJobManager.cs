/*
 * Imported COM interface, called through IUnknown slots, for creating, cancelling and suspending
 * transfer jobs and adding or removing their files.
 */
using System;
using System.Runtime.InteropServices;
using App.TransferInterop;

namespace App.ComFactories
{
    /// <summary>
    /// Member order must match the native vtable, so reordering or inserting methods would send
    /// each call to the wrong slot.
    /// </summary>
    [ComImport, Guid("79eac9e7-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IJobManager
    {
        /// <summary>
        /// Without PreserveSig the int is the native out value and a failing HRESULT throws; the
        /// names pointer carries no length, so count tells the callee how many entries to read.
        /// </summary>
        int CreateJob([MarshalAs(UnmanagedType.Interface)] IObjectFactory factory, ref Guid classId, [MarshalAs(UnmanagedType.LPWStr)]string protocol, uint count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] names, uint flags);
        void CancelJob([In] IntPtr handle, [In, MarshalAs(UnmanagedType.LPWStr)] string name);
        void AddJobFile(IntPtr handle, ref Guid classId, [In, MarshalAs(UnmanagedType.LPWStr)] string name);
        void RemoveJobFile([In] IntPtr handle, [In, MarshalAs(UnmanagedType.LPWStr)] string name);
        void SetJobProxy(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr first, IntPtr second, ITransferJob job, uint flags);
        void SuspendAll(uint flags, IntPtr handle, uint first, uint second);
        void ResumeAll(uint flags, IntPtr handle, uint first, uint second);
    }
}
