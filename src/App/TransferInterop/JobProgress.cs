/*
 * Sequential progress record holding flags, priority, a handle and a state as uint.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [StructLayout(LayoutKind.Sequential)]
    public struct JobProgress
    {
        public uint Flags;
        public uint Priority;
        public IntPtr Handle;
        public uint State;
    }
}
