namespace MAPISharp
{
    using System;
    using System.Runtime.InteropServices;
    using MAPISharp.Internals;

    /// <summary>
    /// The MAPI provider DLL (MAPI32.DLL by default): it is loaded once per name for the whole
    /// process and its exports are called through the addresses found in it.
    /// </summary>
    internal partial class MAPISystem
    {
        /// <summary>
        /// Loads the module named by mod, or takes the one already loaded under that name, and
        /// finds the exports the wrappers call. The system starts in the Loaded state.
        /// </summary>
        public unsafe MAPISystem(char* mod)
        {
            Sync = new SyncObject();
            string name = new string(mod);

            lock(ModHash.SyncRoot)
            {
                object h = ModHash[name.ToUpperInvariant()];
                if(h == null)
                {
                    h = Error.Load(mod);
                    ModHash[name.ToUpperInvariant()] = h;
                }
                Module = (IntPtr)h;
            }

            pMAPIInitialize = (delegate* unmanaged[Stdcall]<void*, int>)Error.GetProc(Module, "MAPIInitialize", 4);
            pMAPIUninitialize = (delegate* unmanaged[Stdcall]<void>)Error.GetProc(Module, "MAPIUninitialize", 0);
            pMAPILogonEx = (delegate* unmanaged[Stdcall]<nuint, sbyte*, sbyte*, int, void**, int>)Error.GetProc(Module, "MAPILogonEx", 20);
            pMAPIAdminProfiles = (delegate* unmanaged[Stdcall]<int, void**, int>)Error.GetProc(Module, "MAPIAdminProfiles", 8);
            pMAPIFreeBuffer = (delegate* unmanaged[Stdcall]<void*, int>)Error.GetProc(Module, "MAPIFreeBuffer", 4);
            pFreeProws = (delegate* unmanaged[Stdcall]<_SRowSet*, void>)Error.GetProc(Module, "FreeProws", 4);
            CurrentState = States.Loaded;
        }

        /// <summary>
        /// MAPIInitialize with MAPIINIT_0 { MAPI_INIT_VERSION 0, MAPI_MULTITHREAD_NOTIFICATIONS 1 },
        /// so notifications arrive on MAPI's own thread.
        /// </summary>
        public virtual unsafe void Initialize()
        {
            try
            {
                Enter(true);
                ThrowIfNotLoaded();
                int* init = stackalloc int[2];
                init[0] = 0;
                init[1] = 0x00000001;
                int hr = pMAPIInitialize(init);
                if(hr < 0) Error.Raise(hr, null);
                CurrentState = States.Initialized;
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Ends the system for good; MAPIUninitialize runs only when Initialize did. The module
        /// stays loaded for later systems of the same name.
        /// </summary>
        public virtual unsafe void Uninitialize()
        {
            try
            {
                Enter(true);
                if(CurrentState == States.Initialized) pMAPIUninitialize();
                CurrentState = States.Disposed;
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// MAPILogonEx with MAPI_EXTENDED (0x20) added to the flags; profile and password go as
        /// narrow strings and may be null.
        /// </summary>
        public virtual unsafe IMAPISession Logon(MAPILogonFlags flags, string profile, string password)
        {
            IntPtr p = Marshal.StringToHGlobalAnsi(profile);
            IntPtr w = Marshal.StringToHGlobalAnsi(password);
            try
            {
                Enter(true);
                ThrowIfNotInitialized();
                void* session = null;
                int hr = pMAPILogonEx(0, (sbyte*)p, (sbyte*)w, (int)flags | 0x00000020, &session);
                if(hr < 0) Error.Raise(hr, null);
                return new MAPISession(this, session);
            }
            finally
            {
                Leave();
                Marshal.FreeHGlobal(p);
                Marshal.FreeHGlobal(w);
            }
        }

        public virtual unsafe IMAPIProfileAdmin AdminProfiles()
        {
            try
            {
                Enter(true);
                ThrowIfNotInitialized();
                void* admin = null;
                int hr = pMAPIAdminProfiles(0, &admin);
                if(hr < 0) Error.Raise(hr, null);
                return new MAPIProfileAdmin(this, admin);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Full path of the loaded provider DLL.
        /// </summary>
        public virtual string ProviderFile
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(260);
                int n = Error.GetModuleFileNameW(Module, sb, sb.Capacity);
                return sb.ToString(0, n);
            }
        }

        public virtual unsafe void FreeProws(_SRowSet* rows)
        {
            if(rows != null) pFreeProws(rows);
        }

        public virtual unsafe void MAPIFreeBuffer(void* ptr)
        {
            if(ptr != null) pMAPIFreeBuffer(ptr);
        }

        public virtual unsafe void Release(IUnknown* u)
        {
            if(u != null) IUnknown.Release(u);
        }

        private unsafe delegate* unmanaged[Stdcall]<void*, int> pMAPIInitialize;
        private unsafe delegate* unmanaged[Stdcall]<void> pMAPIUninitialize;
        private unsafe delegate* unmanaged[Stdcall]<nuint, sbyte*, sbyte*, int, void**, int> pMAPILogonEx;
        private unsafe delegate* unmanaged[Stdcall]<int, void**, int> pMAPIAdminProfiles;
        private unsafe delegate* unmanaged[Stdcall]<void*, int> pMAPIFreeBuffer;
        private unsafe delegate* unmanaged[Stdcall]<_SRowSet*, void> pFreeProws;
    }
}
