/*
 * Has no StructLayout, so the struct default of sequential applies, and Enabled marshals as a
 * 4-byte BOOL.
 */
using System;

namespace App.TransferInterop
{
    public struct JobProxyInfo
    {
        public uint ProxyUsage;
        public IntPtr ProxyHandle;
        public bool Enabled;
    }
}
