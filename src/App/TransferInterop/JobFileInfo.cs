/*
 * Sequential file record packed to 8 bytes and filled through ITransferFileInfo.GetFileInfo, with
 * JobErrorInfo and JobProxyInfo nested inline.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    /// <summary>
    /// Field order and types fix the native layout, so reordering or retyping any field would shift
    /// every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct JobFileInfo
    {
        public uint Version;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string FileName;
        public JobErrorInfo ErrorInfo;
        public uint Options;
        [MarshalAs(UnmanagedType.U4)]
        public FileKind Kind;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string LocalPath;
        /// <summary>
        /// The byte and file counts are 32-bit unsigned, so each tops out at 4294967295.
        /// </summary>
        public uint BytesTotal;
        public uint BytesTransferred;
        public uint FilesTotal;
        public uint FilesTransferred;
        public JobProxyInfo ProxyInfo;
        public Guid Identifier;
        [MarshalAs(UnmanagedType.IUnknown)]
        public object Tag;
        public uint Reserved;
    }
}
