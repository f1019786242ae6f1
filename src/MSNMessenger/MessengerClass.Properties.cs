using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSNMessenger
{
    public partial class MessengerClass
    {
        [DispId(0x517)]
        public virtual extern object MyContacts
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x517)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        [DispId(0x518), ComAliasName("MSNMessenger.MISTATUS")]
        public virtual extern MISTATUS MyStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x518)]
            [return: ComAliasName("MSNMessenger.MISTATUS")]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x518)]
            [param: In, ComAliasName("MSNMessenger.MISTATUS")]
            set;
        }
        [DispId(0x519)]
        public virtual extern object Services
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x519)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
