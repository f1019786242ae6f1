namespace CommunicatorAPI
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The contact list, status and services of the signed-in user. Their DispIds are not given
    /// by the files of this library; they take the free ids after Page.
    /// </summary>
    public partial interface IMessenger3
    {
        [DispId(1303)]
        object MyContacts
        {
            [DispId(1303)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(1304)]
        [ComAliasName("CommunicatorAPI.MISTATUS")]
        MISTATUS MyStatus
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
        object Services
        {
            [DispId(1305)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
