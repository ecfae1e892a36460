/*
 * Declares five uint-backed enums with no named members, so each value is an unnamed number.
 */
namespace App.TransferInterop
{
    public enum TransferMode : uint
    {
    }

    public enum TransferFlagKind : uint
    {
    }

    public enum TransferStateKind : uint
    {
    }

    public enum ErrorKind : uint
    {
    }

    public enum FileKind : uint
    {
    }
}
