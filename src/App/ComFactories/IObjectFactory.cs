/*
 * COM interface for getting an instance by interface ID and setting a lock; failing HRESULTs
 * throw, since no method uses PreserveSig.
 */
using System;
using System.Runtime.InteropServices;

namespace App.ComFactories
{
    [ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectFactory
    {
        void FindInstance(IntPtr outer, ref Guid interfaceId, out IntPtr instance);
        void SetLocked([In] bool locked);
    }
}
