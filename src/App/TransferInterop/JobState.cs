/*
 * Several names share values (Resumed and Transferring, Reset and Idle, Cancelled and Queued,
 * Faulted and Active), so a value cannot tell them apart.
 */
namespace App.TransferInterop
{
    public enum JobState : uint
    {
        Idle = 0u,
        Queued = 1u,
        Active = 2u,
        Transferring = 4u,
        Suspended = 5u,
        Completed = 6u,
        Resumed = 4u,
        Reset = 0u,
        Cancelled = 1u,
        Faulted = 2u
    }
}
