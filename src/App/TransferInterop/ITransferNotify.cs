/*
 * COM interface passed to ITransferJob.AddFile, through which job info, error messages, state with
 * progress and total counts, and results are reported.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [Guid("79EAC9E5-BAF9-11CE-8C82-00AA004BA90B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITransferNotify
    {
        void GetJobInfo(ref JobProgress progress);
        void SetErrorMessage(uint code, [MarshalAs(UnmanagedType.LPWStr)] string message);
        void ReportState(TransferStateKind state, uint progress, uint total);
        void ReportResult(int result, uint error, [MarshalAs(UnmanagedType.LPWStr)] string message);
    }
}
