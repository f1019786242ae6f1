namespace MAPISharp
{
    using System;
    using System.Runtime.InteropServices;
    using MAPISharp.Internals;

    /// <summary>
    /// IMAPIProp through its vtable: GetLastError (3), GetProps (5), GetPropList (6) and
    /// GetIDsFromNames (13).
    /// </summary>
    internal partial class MAPIProp
    {
        /// <summary>
        /// Wraps an object MAPI opened, picking the wrapper from its object type (MAPI_STORE 1,
        /// MAPI_ADDRBOOK 2, MAPI_FOLDER 3, MAPI_ABCONT 4, MAPI_MESSAGE 5, MAPI_DISTLIST 8).
        /// </summary>
        internal static unsafe IMAPIObject Wrap(IMAPISystemHost system, int type, void* u)
        {
            switch(type)
            {
                case 1: return new MAPIStore(system, u);
                case 2: return new MAPIAddressBook(system, u);
                case 3:
                case 4:
                case 8: return new MAPIContainer(system, u);
                case 5: return new MAPIMessage(system, u);
                default: return new MAPIProp(system, u);
            }
        }

        /// <summary>
        /// A null list reads every property of the object.
        /// </summary>
        public virtual unsafe MAPICell[] GetProps(int[] props)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int count = 0;
                _SPropValue* values = null;
                int[] list = null;
                if(props != null)
                {
                    list = new int[props.Length + 1];
                    list[0] = props.Length;
                    Array.Copy(props, 0, list, 1, props.Length);
                }
                fixed(int* tags = list)
                {
                    int hr = ((delegate* unmanaged[Stdcall]<void*, int*, int, int*, _SPropValue**, int>)(*(void***)p)[5])(p, tags, 0, &count, &values);
                    Check(hr, p);
                }
                try
                {
                    return Error.ToCells(values, values == null ? 0 : count);
                }
                finally
                {
                    if(values != null) System.MAPIFreeBuffer(values);
                }
            }
            finally
            {
                Leave();
            }
        }

        public virtual unsafe int[] GetPropList()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int* tags = null;
                int hr = ((delegate* unmanaged[Stdcall]<void*, int, int**, int>)(*(void***)p)[6])(p, 0, &tags);
                Check(hr, p);
                try
                {
                    int[] list = new int[tags == null ? 0 : tags[0]];
                    for(int i = 0; i < list.Length; i++) list[i] = tags[i + 1];
                    return list;
                }
                finally
                {
                    if(tags != null) System.MAPIFreeBuffer(tags);
                }
            }
            finally
            {
                Leave();
            }
        }

        public virtual void Complete(ref MAPITagName tagname)
        {
            MAPITagName[] names = new MAPITagName[] { tagname };
            GetTagsFromNames(names, false);
            tagname = names[0];
        }

        /// <summary>
        /// Names the store cannot resolve come back as PT_ERROR (0x000A) and keep an empty
        /// property half; the others get the store's id with their own type half.
        /// </summary>
        public virtual unsafe void GetTagsFromNames(MAPITagName[] names, [MarshalAs(UnmanagedType.U1)] bool create)
        {
            if(names == null || names.Length == 0) return;

            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int n = names.Length;
                _GUID* guids = (_GUID*)Marshal.AllocHGlobal(sizeof(_GUID) * n);
                _MAPINAMEID* ids = (_MAPINAMEID*)Marshal.AllocHGlobal(sizeof(_MAPINAMEID) * n);
                _MAPINAMEID** pids = (_MAPINAMEID**)Marshal.AllocHGlobal(sizeof(void*) * n);
                char*[] strings = new char*[n];
                int* tags = null;
                try
                {
                    for(int i = 0; i < n; i++)
                    {
                        Guid g = names[i].Guid;
                        guids[i] = *(_GUID*)&g;
                        ids[i].lpguid = guids + i;
                        if(names[i].Name != null)
                        {
                            strings[i] = Error.AllocString(names[i].Name);
                            ids[i].ulKind = 1;
                            ids[i].Kind = strings[i];
                        }
                        else
                        {
                            ids[i].ulKind = 0;
                            ids[i].Kind = (void*)(nint)names[i].ID;
                        }
                        pids[i] = ids + i;
                    }

                    int hr = ((delegate* unmanaged[Stdcall]<void*, int, _MAPINAMEID**, int, int**, int>)(*(void***)p)[13])(p, n, pids, create ? 0x00000002 : 0, &tags);
                    Check(hr, p);

                    for(int i = 0; tags != null && i < n && i < tags[0]; i++)
                    {
                        int tag = tags[i + 1];
                        if((tag & 0xFFFF) != 0x000A)
                            names[i].Tag = tag & ~0xFFFF | names[i].Tag & 0xFFFF;
                    }
                }
                finally
                {
                    if(tags != null) System.MAPIFreeBuffer(tags);
                    for(int i = 0; i < n; i++) Error.FreeString(strings[i]);
                    Marshal.FreeHGlobal((IntPtr)pids);
                    Marshal.FreeHGlobal((IntPtr)ids);
                    Marshal.FreeHGlobal((IntPtr)guids);
                }
            }
            finally
            {
                Leave();
            }
        }
    }
}
