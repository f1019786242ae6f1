/*
 * Exposes a COM collection of services: a primary service, a count, indexed access and
 * enumeration, so foreach works over it from C#.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace MSNMessenger
{
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("AC07C00E-E228-4453-A89C-D95FAB2DB780"), DefaultMember("Item")]
    public interface IMessengerServices : IEnumerable
    {
        [DispId(0x880)]
        object PrimaryService
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x880)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        [DispId(0x881)]
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x881)]
            get;
        }
        /// <summary>
        /// DispId 0 makes Item the default member, matching DefaultMember above. The result arrives
        /// as a bare IDispatch object and must be cast to a typed interface before its members can
        /// be called.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item([In] int Index);
        /// <summary>
        /// DispId -4 is the standard enumerator slot. The custom marshaler wraps the returned COM
        /// enumerator as an IEnumerator, which is what lets this interface satisfy IEnumerable.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FRestricted), DispId(-4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }
}
