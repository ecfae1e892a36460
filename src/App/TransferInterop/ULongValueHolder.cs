/*
 * Wraps one ulong length, received as an out value from ITransferJob.QueryRange.
 */
namespace App.TransferInterop
{

    public struct ULongValueHolder
    {
        public ulong Length;
    }
}
