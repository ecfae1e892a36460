/*
 * COM interface that fills a caller's JobFileInfo in and out and reads file names by index with
 * count and fetched totals.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [Guid("79EAC9E1-BAF9-11CE-8C82-00AA004BA90B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITransferFileInfo
    {
        void GetFileInfo(out uint flags, [In, Out] ref JobFileInfo info);
        void ReadFileName(uint index, [MarshalAs(UnmanagedType.LPWStr)] ref string name, uint count, ref uint fetched);
    }
}
