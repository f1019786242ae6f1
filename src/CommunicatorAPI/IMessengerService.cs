using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace CommunicatorAPI
{
    /// <summary>
    /// Dual interface, so calls may bind through the vtable or through IDispatch. Member order and
    /// DispIds must match the registered type library, or calls land on the wrong slot.
    /// </summary>
    [ComImport, Guid("2E50547C-A8AA-4F60-B57E-1F414711007B"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMessengerService
    {
        [DispId(0x882)]
        string ServiceName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x882)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(0x887)]
        string ServiceId
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x887)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(0x883)]
        string MyFriendlyName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x883)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// The getter hands back the raw status value. Local connection states sit at 256 and
        /// above, so compare with equality, not ranges.
        /// </summary>
        [DispId(0x885), ComAliasName("CommunicatorAPI.MISTATUS")]
        MISTATUS MyStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x885)]
            [return: ComAliasName("CommunicatorAPI.MISTATUS")]
            get;
        }
        [DispId(0x888)]
        string MySigninName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x888)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Only one indexer exists, exposed to COM as "Property". Values cross the boundary as
        /// VARIANTs, so the caller must cast the returned object.
        /// </summary>
        [IndexerName("Property"), DispId(0x886)]
        object this[[In, ComAliasName("CommunicatorAPI.MSERVICEPROPERTY")] MSERVICEPROPERTY ePropType]
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x886)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            // The setter marshals the value as a VARIANT. A .NET type with no VARIANT mapping
            // fails at the call.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x886)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
