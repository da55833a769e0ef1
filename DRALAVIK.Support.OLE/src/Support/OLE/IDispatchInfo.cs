/*
 * Declares the first three methods of the COM IDispatch interface under its well-known IID.
 * InterfaceIsIUnknown keeps these methods in the same vtable slots that follow IUnknown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DRALAVIK.Support.OLE {
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("00020400-0000-0000-C000-000000000046")]
  public interface IDispatchInfo {
    /// <summary>
    /// PreserveSig returns the HRESULT as an int instead of throwing on failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetTypeInfoCount(out int count);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetTypeInfo(int typeInfoIndex, int lcid, out IntPtr typeInfo);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetDispId(ref Guid riid, ref string name, int nameCount, int lcid, out int dispId);
  }
}
