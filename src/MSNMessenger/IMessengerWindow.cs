/*
 * Gives C# a typed view of a messenger window object. Through it, C# reads the window's handle and
 * closed state, moves and resizes it through Left, Top, Width and Height, shows or closes it, and
 * reads or writes view settings by key. Calls go through a dual COM interface, so slot order
 * follows the declaration order here, not the DispIds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace MSNMessenger
{
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("74FE476D-BFE8-45C2-9035-D15E330A246D")]
    public interface IMessengerWindow
    {
        /// <summary>
        /// Close is declared first even though its DispId 0x805 is higher than those of the
        /// properties below. Vtable slots follow this order, so keep it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x805)]
        void Close();
        [DispId(0x800)]
        int HWND
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x800)]
            get;
        }
        [DispId(0x801)]
        int Left
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x801)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x801)]
            [param: In]
            set;
        }
        [DispId(0x802)]
        int Top
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x802)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x802)]
            [param: In]
            set;
        }
        [DispId(0x803)]
        int Width
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x803)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x803)]
            [param: In]
            set;
        }
        [DispId(0x804)]
        int Height
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x804)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x804)]
            [param: In]
            set;
        }
        [DispId(0x807)]
        bool IsClosed
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x807)]
            get;
        }
        [DispId(0x806), MethodImpl(MethodImplOptions.InternalCall)]
        void Show();
        /// <summary>
        /// The indexer is keyed by MWINDOWPROPERTY, for example MWINDOWPROP_VIEW_TOOLBAR with value
        /// 1. Values cross as VARIANTs, so the caller decides what type to cast the returned object
        /// to.
        /// </summary>
        [IndexerName("Property"), DispId(0x808)]
        object this[[In, ComAliasName("MSNMessenger.MWINDOWPROPERTY")] MWINDOWPROPERTY ePropType]
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x808)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x808)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
