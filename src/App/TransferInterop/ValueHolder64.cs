/*
 * Wraps one signed 64-bit offset, passed by value to ITransferJob.QueryRange.
 */
namespace App.TransferInterop
{

    public struct ValueHolder64
    {
        public long Offset;
    }
}
