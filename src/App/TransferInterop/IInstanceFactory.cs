/*
 * COM interface over IUnknown that creates an object for a service ID and an interface ID and
 * returns it as a marshaled interface.
 */
using System;
using System.Runtime.InteropServices;

namespace App.TransferInterop
{
    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInstanceFactory
    {
        void CreateInstance([In] ref Guid serviceId, [In] ref Guid interfaceId,
                       [MarshalAs(UnmanagedType.Interface)] out object instance);
    }
}
