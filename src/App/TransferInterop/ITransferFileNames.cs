/*
 * COM interface that resolves a relative name against a base name and looks up a name from two
 * inputs, returning wide strings.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [Guid("79eac9d2-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITransferFileNames
    {
        void ResolveName([MarshalAs(UnmanagedType.LPWStr)] string baseName, [MarshalAs(UnmanagedType.LPWStr)] string relativeName, uint flags, [MarshalAs(UnmanagedType.LPWStr)] out string result);
        /// <summary>
        /// Without PreserveSig the int is the native out value, not a status, and a failing HRESULT
        /// throws.
        /// </summary>
        int LookupName(uint flags, [MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second, [MarshalAs(UnmanagedType.LPWStr)] out string result);
    }
}
