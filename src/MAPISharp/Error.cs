namespace MAPISharp
{
    using System;
    using System.Runtime.InteropServices;
    using MAPISharp.Internals;

    /// <summary>
    /// Shared helpers of the wrappers: native strings, raising MAPIException, turning native
    /// property values and notifications into managed ones, and the Win32 calls they need.
    /// </summary>
    internal static class Error
    {
        public static unsafe char* AllocString(string s)
        {
            if(s == null) return null;
            return (char*)Marshal.StringToHGlobalUni(s);
        }

        public static unsafe void FreeString(char* s)
        {
            if(s != null) Marshal.FreeHGlobal((IntPtr)s);
        }

        public static void Raise(string err)
        {
            throw new MAPIException(MAPIError.MAPI_E_CALL_FAILED, err);
        }

        /// <summary>
        /// The text comes from the native error block when there is one, else from the code.
        /// </summary>
        public static unsafe void Raise(int hres, _MAPIERROR* error)
        {
            string msg = null;
            if(error != null && error->lpszError != null)
            {
                msg = new string(error->lpszError);
                if(error->lpszComponent != null) msg = msg + " (" + new string(error->lpszComponent) + ")";
            }
            if(msg == null) msg = "MAPI call failed with error 0x" + hres.ToString("X8") + ".";
            throw new MAPIException(hres, msg);
        }

        public static unsafe byte[] ToBytes(int cb, void* p)
        {
            if(p == null) return null;
            byte[] b = new byte[cb];
            Marshal.Copy((IntPtr)p, b, 0, cb);
            return b;
        }

        /// <summary>
        /// A value of type PT_ERROR (0x000A) or of a type not read here gives a null Value.
        /// </summary>
        public static unsafe MAPICell ToCell(_SPropValue* v)
        {
            MAPICell cell;
            cell.Tag = v->ulPropTag;
            cell.Value = null;
            int n = v->Value.MV.cb;
            void* p = v->Value.MV.lpb;
            switch(v->ulPropTag & 0xFFFF)
            {
                case 0x0002: cell.Value = v->Value.i; break;
                case 0x0003: cell.Value = v->Value.l; break;
                case 0x0004: cell.Value = v->Value.flt; break;
                case 0x0005: cell.Value = v->Value.dbl; break;
                case 0x000B: cell.Value = v->Value.b != 0; break;
                case 0x0014: cell.Value = v->Value.li; break;
                case 0x001E: cell.Value = v->Value.lpszA == null ? null : new string(v->Value.lpszA); break;
                case 0x001F: cell.Value = v->Value.lpszW == null ? null : new string(v->Value.lpszW); break;
                case 0x0040: cell.Value = DateTime.FromFileTimeUtc(v->Value.ft).ToLocalTime(); break;
                case 0x0048: cell.Value = v->Value.lpguid == null ? (object)null : *(Guid*)v->Value.lpguid; break;
                case 0x0102: cell.Value = ToBytes(n, p); break;
                case 0x1003:
                {
                    int[] a = new int[n];
                    for(int i = 0; i < n; i++) a[i] = ((int*)p)[i];
                    cell.Value = a;
                    break;
                }
                case 0x101E:
                {
                    string[] a = new string[n];
                    for(int i = 0; i < n; i++) a[i] = new string(((sbyte**)p)[i]);
                    cell.Value = a;
                    break;
                }
                case 0x101F:
                {
                    string[] a = new string[n];
                    for(int i = 0; i < n; i++) a[i] = new string(((char**)p)[i]);
                    cell.Value = a;
                    break;
                }
                case 0x1102:
                {
                    byte[][] a = new byte[n][];
                    for(int i = 0; i < n; i++) a[i] = ToBytes(((_SBinary*)p)[i].cb, ((_SBinary*)p)[i].lpb);
                    cell.Value = a;
                    break;
                }
            }
            return cell;
        }

        public static unsafe MAPICell[] ToCells(_SPropValue* v, int count)
        {
            MAPICell[] cells = new MAPICell[count];
            for(int i = 0; i < count; i++) cells[i] = ToCell(v + i);
            return cells;
        }

        /// <summary>
        /// Object events give a MAPIObjectEventInfo, table events (fnevTableModified, 0x100) a
        /// MAPITableEventInfo; anything else gives null.
        /// </summary>
        public static unsafe object ToEventInfo(_NOTIFICATION* n)
        {
            if(n == null) return null;

            if(n->ulEventType == 0x00000100)
            {
                _TABLE_NOTIFICATION* t = &n->info.tab;
                MAPITableEventInfo ti = new MAPITableEventInfo();
                ti.Code = (MAPITableEventCode)t->ulTableEvent;
                ti.HResult = t->hResult;
                ti.RowIndex = ToCell(&t->propIndex);
                ti.PriIndex = ToCell(&t->propPrior);
                ti.Cells = ToCells(t->row.lpProps, t->row.lpProps == null ? 0 : t->row.cValues);
                return ti;
            }

            if((n->ulEventType & (int)MAPIObjectEventCode.All) == 0) return null;

            _OBJECT_NOTIFICATION* o = &n->info.obj;
            MAPIObjectEventInfo oi = new MAPIObjectEventInfo();
            oi.Code = (MAPIObjectEventCode)n->ulEventType;
            oi.EntryID = ToBytes(o->cbEntryID, o->lpEntryID);
            oi.OwnerID = ToBytes(o->cbParentID, o->lpParentID);
            oi.OldEntryID = ToBytes(o->cbOldID, o->lpOldID);
            oi.OldOwnerID = ToBytes(o->cbOldParentID, o->lpOldParentID);
            if(o->lpPropTagArray != null)
            {
                oi.Tags = new int[o->lpPropTagArray[0]];
                for(int i = 0; i < oi.Tags.Length; i++) oi.Tags[i] = o->lpPropTagArray[i + 1];
            }
            return oi;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostThreadMessageA(uint idThread, uint Msg, nint wParam, nint lParam);

        [DllImport("kernel32.dll")]
        public static extern unsafe uint WaitForSingleObject(void* hHandle, uint dwMilliseconds);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern unsafe bool CloseHandle(void* hObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern unsafe IntPtr LoadLibraryW(char* lpLibFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, BestFitMapping = false)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetModuleFileNameW(IntPtr hModule, System.Text.StringBuilder lpFilename, int nSize);

        /// <summary>
        /// Loads a module, raising a MAPIException that names it when it cannot be loaded.
        /// </summary>
        public static unsafe IntPtr Load(char* mod)
        {
            IntPtr h = LoadLibraryW(mod);
            if(h == IntPtr.Zero)
                Raise("The module " + new string(mod) + " could not be loaded (error " + Marshal.GetLastWin32Error() + ").");
            return h;
        }

        /// <summary>
        /// Finds an export under its plain name or, for 32-bit builds of the DLL, under its
        /// stdcall name (name@bytes).
        /// </summary>
        public static IntPtr GetProc(IntPtr module, string name, int args)
        {
            IntPtr p = GetProcAddress(module, name);
            if(p == IntPtr.Zero) p = GetProcAddress(module, name + "@" + args);
            if(p == IntPtr.Zero) Raise("The entry point " + name + " is missing from the MAPI provider.");
            return p;
        }
    }
}
