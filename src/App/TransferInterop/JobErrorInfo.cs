/*
 * Sequential error record packed to 8 bytes: a kind marshaled as a 4-byte unsigned value, a
 * context handle and an IUnknown error object.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct JobErrorInfo
    {
        [MarshalAs(UnmanagedType.U4)]
        public ErrorKind Kind;
        public IntPtr ContextHandle;
        [MarshalAs(UnmanagedType.IUnknown)]
        public object ErrorObject;
    }
}
