namespace CommunicatorAPI
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    public partial class MessengerClass
    {
        [DispId(1303)]
        public virtual extern object MyContacts
        {
            [DispId(1303)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(1304)]
        [ComAliasName("CommunicatorAPI.MISTATUS")]
        public virtual extern MISTATUS MyStatus
        {
            [DispId(1304)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("CommunicatorAPI.MISTATUS")]
            get;
            [DispId(1304)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, ComAliasName("CommunicatorAPI.MISTATUS")]
            set;
        }
        
        [DispId(1305)]
        public virtual extern object Services
        {
            [DispId(1305)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
