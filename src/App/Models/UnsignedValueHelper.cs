namespace App.Models
{
    internal static class UnsignedValueHelper
    {
        /// <summary>The value as 4 bytes, most significant first, like CONVERT(BINARY(4),v) on SQL Server.</summary>
        public static object smethod_0(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
