/*
 * Holds the constants and small value types of the public API, the base class that wraps one
 * unmanaged interface pointer, and the lock and state checks of the two hosts. A MAPIObject keeps
 * its native pointer together with the IMAPISystemHost that produced it, and it calls that host to
 * lock, to check state, to release the pointer and to free native error buffers. MAPISystem guards
 * its work with a three-value state, while WABObject counts a null object pointer as disposed.
 * Both hosts send Enter and Leave to their own SyncObject, so all wrappers that share a host also
 * share its lock.
 */
namespace MAPISharp
{
    using System;
    using System.Runtime.InteropServices;
    using MAPISharp.Internals;

    /// <summary>
    /// HRESULT codes held as signed ints; the unchecked casts let codes with the high bit set, such
    /// as 0x80004005, wrap to negative values instead of failing to compile.
    /// </summary>
    public class MAPIError
    {
        /// <summary>
        /// The private constructor blocks instances, so the class only serves its static members.
        /// </summary>
        private MAPIError()
	    {
		    // dummy
	    }

        /// <summary>
        /// Codes that begin with 0x8 become negative after the cast, while the MAPI_W_ codes have
        /// the high bit clear and stay positive, for example 0x40380 is 263040.
        /// </summary>
        public static int
            MAPI_E_CALL_FAILED = unchecked((int)0x80004005),
            MAPI_E_NOT_ENOUGH_MEMORY = unchecked((int)0x8007000EL),
            MAPI_E_INVALID_PARAMETER = unchecked((int)0x80070057),
            MAPI_E_INTERFACE_NOT_SUPPORTED = unchecked((int)0x80004002),
            MAPI_E_NO_ACCESS = unchecked((int)0x80070005),
            MAPI_E_NO_SUPPORT = unchecked((int)0x80040102),
            MAPI_E_BAD_CHARWIDTH = unchecked((int)0x80040103),
            MAPI_E_STRING_TOO_LONG = unchecked((int)0x80040105),
            MAPI_E_UNKNOWN_FLAGS = unchecked((int)0x80040106),
            MAPI_E_INVALID_ENTRYID = unchecked((int)0x80040107),
            MAPI_E_INVALID_OBJECT = unchecked((int)0x80040108),
            MAPI_E_OBJECT_CHANGED = unchecked((int)0x80040109),
            MAPI_E_OBJECT_DELETED = unchecked((int)0x8004010A),
            MAPI_E_BUSY = unchecked((int)0x8004010B),
            MAPI_E_NOT_ENOUGH_DISK = unchecked((int)0x8004010D),
            MAPI_E_NOT_ENOUGH_RESOURCES = unchecked((int)0x8004010E),
            MAPI_E_NOT_FOUND = unchecked((int)0x8004010F),
            MAPI_E_VERSION = unchecked((int)0x80040110),
            MAPI_E_LOGON_FAILED = unchecked((int)0x80040111),
            MAPI_E_SESSION_LIMIT = unchecked((int)0x80040112),
            MAPI_E_USER_CANCEL = unchecked((int)0x80040113),
            MAPI_E_UNABLE_TO_ABORT = unchecked((int)0x80040114),
            MAPI_E_NETWORK_ERROR = unchecked((int)0x80040115),
            MAPI_E_DISK_ERROR = unchecked((int)0x80040116),
            MAPI_E_TOO_COMPLEX = unchecked((int)0x80040117),
            MAPI_E_BAD_COLUMN = unchecked((int)0x80040118),
            MAPI_E_EXTENDED_ERROR = unchecked((int)0x80040119),
            MAPI_E_COMPUTED = unchecked((int)0x8004011A),
            MAPI_E_CORRUPT_DATA = unchecked((int)0x8004011B),
            MAPI_E_UNCONFIGURED = unchecked((int)0x8004011C),
            MAPI_E_FAILONEPROVIDER = unchecked((int)0x8004011D),
            MAPI_E_UNKNOWN_CPID = unchecked((int)0x8004011E),
            MAPI_E_UNKNOWN_LCID = unchecked((int)0x8004011F),
            MAPI_E_PASSWORD_CHANGE_REQUIRED = unchecked((int)0x80040120),
            MAPI_E_PASSWORD_EXPIRED = unchecked((int)0x80040121),
            MAPI_E_INVALID_WORKSTATION_ACCOUNT = unchecked((int)0x80040122),
            MAPI_E_INVALID_ACCESS_TIME = unchecked((int)0x80040123),
            MAPI_E_ACCOUNT_DISABLED = unchecked((int)0x80040124),
            MAPI_E_END_OF_SESSION = unchecked((int)0x80040200),
            MAPI_E_UNKNOWN_ENTRYID = unchecked((int)0x80040201),
            MAPI_E_MISSING_REQUIRED_COLUMN = unchecked((int)0x80040202),
            MAPI_W_NO_SERVICE = unchecked((int)0x40203),
            MAPI_E_BAD_VALUE = unchecked((int)0x80040301),
            MAPI_E_INVALID_TYPE = unchecked((int)0x80040302),
            MAPI_E_TYPE_NO_SUPPORT = unchecked((int)0x80040303),
            MAPI_E_UNEXPECTED_TYPE = unchecked((int)0x80040304),
            MAPI_E_TOO_BIG = unchecked((int)0x80040305),
            MAPI_E_DECLINE_COPY = unchecked((int)0x80040306),
            MAPI_E_UNEXPECTED_ID = unchecked((int)0x80040307),
            MAPI_W_ERRORS_RETURNED = unchecked((int)0x40380),
            MAPI_E_UNABLE_TO_COMPLETE = unchecked((int)0x80040400),
            MAPI_E_TIMEOUT = unchecked((int)0x80040401),
            MAPI_E_TABLE_EMPTY = unchecked((int)0x80040402),
            MAPI_E_TABLE_TOO_BIG = unchecked((int)0x80040403),
            MAPI_E_INVALID_BOOKMARK = unchecked((int)0x80040405),
            MAPI_W_POSITION_CHANGED = unchecked((int)0x40481),
            MAPI_W_APPROX_COUNT = unchecked((int)0x40482),
            MAPI_E_WAIT = unchecked((int)0x80040500),
            MAPI_E_CANCEL = unchecked((int)0x80040501),
            MAPI_E_NOT_ME = unchecked((int)0x80040502),
            MAPI_W_CANCEL_MESSAGE = unchecked((int)0x40580),
            MAPI_E_CORRUPT_STORE = unchecked((int)0x80040600),
            MAPI_E_NOT_IN_QUEUE = unchecked((int)0x80040601),
            MAPI_E_NO_SUPPRESS = unchecked((int)0x80040602),
            MAPI_E_COLLISION = unchecked((int)0x80040604),
            MAPI_E_NOT_INITIALIZED = unchecked((int)0x80040605),
            MAPI_E_NON_STANDARD = unchecked((int)0x80040606),
            MAPI_E_NO_RECIPIENTS = unchecked((int)0x80040607),
            MAPI_E_SUBMITTED = unchecked((int)0x80040608),
            MAPI_E_HAS_FOLDERS = unchecked((int)0x80040609),
            MAPI_E_HAS_MESSAGES = unchecked((int)0x8004060A),
            MAPI_E_FOLDER_CYCLE = unchecked((int)0x8004060B),
            MAPI_W_PARTIAL_COMPLETION = unchecked((int)0x40680),
            MAPI_E_AMBIGUOUS_RECIP = unchecked((int)0x80040700);
    }

    /// <summary>
    /// Integer codes for kinds of object; no value 10 is defined, so Session comes after
    /// ProfileSection with a gap.
    /// </summary>
    public class MAPIObjectType
    {
	    private MAPIObjectType()
	    {
		    // dummy
	    }

        public static int
            Store = 1,
            AddressBook = 2,
            Folder = 3,
            AddressBookContainer = 4,
            Message = 5,
            MailUser = 6,
            Attachment = 7,
            DistributionList = 8,
            ProfileSection = 9,
            Session = 11;
    }

    /// <summary>
    /// Resource kinds numbered 33 through 40 with no gaps.
    /// </summary>
    public class MAPIResourceType
    {
	    private MAPIResourceType()
	    {
		    // dummy
	    }

        public static int
            StoreProvider = 33,
            AddressBook = 34,
            AddressBookProvider = 35,
            TransportProvider = 36,
            Spooler = 37,
            ProfileProvider = 38,
            SubSystem = 39,
            HookProvider = 40;
    }

    /// <summary>
    /// Splits a 32-bit tag into a property half in the upper 16 bits and a type half in the lower
    /// 16 bits, and carries a Guid plus either a numeric ID or a string Name that names the
    /// property.
    /// </summary>
    public struct MAPITagName
    {
        /// <summary>
        /// Maps a CLR type to a 16-bit type code; an array maps to its element's code with 0x1000
        /// added by bitwise OR.
        /// </summary>
        public static int TranslateType(Type type)
        {
            // byte[] is tested before IsArray, so it gets its own single-value code 0x0102;
            // byte[][] then recurses to 0x0102 | 0x1000 = 0x1102.
            if (type == typeof(byte[])) return 0x0102;
            // For example, int[] gives 0x0003 | 0x1000 = 0x1003, and an array of a type not listed
            // gives 0 | 0x1000 = 0x1000.
            if (type.IsArray) return TranslateType(type.GetElementType()) | 0x1000;
            if (type == typeof(Int16)) return 0x0002;
            if (type == typeof(Int32)) return 0x0003;
            if (type == typeof(float)) return 0x0004;
            if (type == typeof(double)) return 0x0005;
            if (type == typeof(string)) return 0x001F;
            if (type == typeof(DateTime)) return 0x0040;
            if (type == typeof(Guid)) return 0x0048;
            if (type == typeof(bool)) return 0x000B;
            // Any type not listed, such as long, char or decimal, gives 0, so the type half of the
            // tag stays zero.
            return 0;
        }

        /// <summary>
        /// Named form: ID stays 0 and Name identifies the property; only the type half of Tag is
        /// filled here, so Complete stays false until the upper 16 bits are set. new Guid throws on
        /// a null or badly formed guid string.
        /// </summary>
        public MAPITagName(string guid, string name, Type type)
        {
            Tag = 0;
            Guid = new Guid(guid);
            ID = 0;
            Name = name;
            int t = TranslateType(type) & 0xFFFF;
            // & binds tighter than |, so this reads (Tag & ~0xFFFF) | t; Tag is 0 at this point,
            // so the result equals t.
            Tag = Tag & ~0xFFFF | t;
            CoTag = 0;
        }

        /// <summary>
        /// Numeric form: ID identifies the property and Name is null; as in the named form, only
        /// the type half is set.
        /// </summary>
        public MAPITagName(string guid, int id, Type type)
        {
            Tag = 0;
            Guid = new Guid(guid);
            ID = id;
            Name = null;
            int t = TranslateType(type) & 0xFFFF;
            Tag = Tag & ~0xFFFF | t;
            CoTag = 0;
        }

        /// <summary>
        /// The type half is taken from the low 16 bits of tag (a type code or a whole tag), as
        /// the Type overload takes it from TranslateType.
        /// </summary>
        public MAPITagName(string guid, int id, int tag)
        {
            Tag = 0;
            Guid = new Guid(guid);
            ID = id;
            Name = null;
            Tag = Tag & ~0xFFFF | tag & 0xFFFF;
            CoTag = 0;
        }

        /// <summary>
        /// Wraps a tag that is already known. Guid is not assigned below, and a struct constructor
        /// must assign every field, so this() zeroes it first. For 0x0037001F, Property is
        /// 0x00370000 and Type is 0x001F; Complete is false because ID is 0 and Name is null.
        /// </summary>
        public MAPITagName(int tag)
            : this()
        {
            Tag = tag;
            ID = 0;
            Name = null;
            CoTag = 0;
        }

        /// <summary>
        /// True only when the property half is nonzero and there is an ID or a Name; the U1
        /// marshalling returns it as a one-byte bool.
        /// </summary>
        public bool Complete
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (Tag & ~0xFFFF) != 0 && (ID != 0 || Name != null); }
        }

        public int Property
        {
            // The property bits stay in place and are not shifted: 0x0037001F gives 0x00370000,
            // not 0x37.
            get { return Tag & ~0xFFFF; }
        }

        public int Type
        {
            get { return Tag & 0xFFFF; }
        }

        public int Tag;
        public Guid Guid;
        public int ID;
        public string Name;
        public int CoTag;
    }

    /// <summary>
    /// The HRESULT given to the constructor is stored in Exception.HResult, and the HResult
    /// property below reads it back.
    /// </summary>
    public class MAPIException : Exception
    {
        public MAPIException(int hres, string err)
            : base(err)
        {
            base.HResult = hres;
        }

        public int HResult
        {
            get { return base.HResult; }
        }
    }

    internal partial class MAPIObject : IMAPIObject, IMAPIFactory
    {
        /// <summary>
        /// The host is checked first, so a disposed or uninitialized system is reported before this
        /// object's own null pointer.
        /// </summary>
        protected unsafe void ThrowIfDisposed()
        {
            System.ThrowIfDisposed();    
            if(Unknown == null) Error.Raise("The object is disposed.");
        }

        protected unsafe void* QueryInterface(_GUID* iid)
        {
            return Unknown;
        }

        /// <summary>
        /// The pointer is released through the host and then set to null, so a second call finds
        /// null and does nothing.
        /// </summary>
        protected virtual unsafe void OnDispose()
        {
            void* u = Unknown;
            if(u != null) { System.Release((IUnknown*)u); Unknown = null; }
        }

        /// <summary>
        /// The finally frees the native error structure whether Error.Raise returns or throws, so
        /// the caller hands ownership of error to this method; a null error skips the free.
        /// </summary>
        protected unsafe void Throw(int hres, _MAPIERROR* error)
        {
            try
            {
                Error.Raise(hres, error);
            }
            finally
            {
                if(error != null) System.MAPIFreeBuffer(error);
            }
        }

        protected void Enter([MarshalAs(UnmanagedType.U1)] bool method)
        {
            System.Enter(method);
        }

        protected void Leave()
        {
            System.Leave();
        }

        /// <summary>
        /// Takes ownership of u, which OnDispose later releases through the same host.
        /// </summary>
        public unsafe MAPIObject(IMAPISystemHost system, void* u)
        {
            System = system;
            Unknown = u;
        }

        /// <summary>
        /// Runs OnDispose between the host's Enter and Leave, so releasing the pointer is
        /// serialized with other calls made under the same host lock.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                Enter(true);
                OnDispose();
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// A null result from the one-argument overload is raised as unsupported; a null cast skips
        /// the type check.
        /// </summary>
        public virtual IMAPIObject OpenEntry(byte[] id, Type cast)
        {
            IMAPIObject o = OpenEntry(id);
            if(o == null) Error.Raise("This object does not support this method.");
            // The opened object is disposed before the error is raised, so its native pointer is
            // released rather than left with no owner.
            if(cast != null && !cast.IsInstanceOfType(o)) { o.Dispose(); Error.Raise("The object specified to open is not of the type expected."); }
            return o;
        }

        /// <summary>
        /// The base class returns null, which the overload above turns into an error; derived
        /// wrappers override this method.
        /// </summary>
        public virtual IMAPIObject OpenEntry(byte[] id)
        {
            return null;
        }

        private unsafe void* Unknown;
        protected IMAPISystemHost System;
    }

    public class MAPIObjectEventInfo
    {
        public MAPIObjectEventCode  Code;
        public byte[]               EntryID;
        public byte[]               OwnerID;
        public byte[]               OldEntryID;
        public byte[]               OldOwnerID;
        public int[]                Tags;
    }

    public class MAPITableEventInfo
    {
        public MAPITableEventCode   Code;
        public int                  HResult;
        public MAPICell             RowIndex;
        public MAPICell             PriIndex;
        public MAPICell[]           Cells;
    }

    /// <summary>
    /// Declared with an IUnknown layout and PreserveSig, so the uint returned by OnNotify goes back
    /// to the native caller as a plain value and is not turned into an exception.
    /// </summary>
    [Guid("00020302-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    internal interface _IMAPIAdviseSink
    {
        [PreserveSig]
        unsafe uint OnNotify(uint code, _NOTIFICATION *n);
    }

    /// <summary>
    /// Adapts a managed IMAPIAdviseSink to the COM sink interface: each native notification is
    /// turned into a managed object by Error.ToEventInfo and passed on, and the int result is cast
    /// to uint.
    /// </summary>
    internal class MAPIAdviseSink : _IMAPIAdviseSink
    {
        private IMAPIAdviseSink Sink;

        public MAPIAdviseSink(IMAPIAdviseSink sink)
        {
            Sink = sink;
        }

        public virtual unsafe uint OnNotify(uint code, _NOTIFICATION *n)
        {
            return (uint)Sink.OnNotify(Error.ToEventInfo(n));
        }
    }


    internal partial class MAPIProp : MAPIObject, IMAPIProp
    {
        /// <summary>
        /// Like the other wrapper constructors below, it only hands the host and native pointer to
        /// MAPIObject, which owns the pointer.
        /// </summary>
        public unsafe MAPIProp(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPITable : MAPIObject, IMAPITable
    {
        public unsafe MAPITable(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPIStore : MAPIProp, IMAPIStore
    {
        public unsafe MAPIStore(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPIAddressBook : MAPIProp, IMAPIAddressBook
    {
        public unsafe MAPIAddressBook(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPIContainer : MAPIProp, IMAPIContainer
    {
        public unsafe MAPIContainer(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPIProfileAdmin : MAPIObject, IMAPIProfileAdmin
    {
        public unsafe MAPIProfileAdmin(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPIMessage : MAPIProp, IMAPIMessage
    {
        public unsafe MAPIMessage(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPISession : MAPIObject, IMAPISession
    {
        public unsafe MAPISession(IMAPISystemHost system, void* u)
            : base(system, u)
        {
        }
    }

    internal partial class MAPISystem : IMAPISystem, IMAPISystemHost
    {
        private SyncObject Sync;

        /// <summary>
        /// Disposing is the same as calling Uninitialize.
        /// </summary>
        public virtual void Dispose()
        {
            Uninitialize();
        }

        /// <summary>
        /// Lifecycle of the system; an enum field starts at 0, so CurrentState begins as Loaded.
        /// </summary>
        private enum States
        {
            Loaded      = 0,
            Initialized = 1,
            Disposed    = 2
        }

        /// <summary>
        /// Passes only in the Loaded state; it raises if Initialize has already moved the state on
        /// or if the system is disposed.
        /// </summary>
        private void ThrowIfNotLoaded()
        {
            switch(CurrentState)
            {
                case States.Initialized:
                    Error.Raise("The MAPI system is already initialized.");
                    break;
                case States.Disposed:
                    Error.Raise("The MAPI system is disposed.");
                    break;
            }
        }

        /// <summary>
        /// Passes only in the Initialized state.
        /// </summary>
        private void ThrowIfNotInitialized()
        {
            switch(CurrentState)
            {
                case States.Loaded:
                    Error.Raise("The MAPI system is not initialized.");
                    break;
                case States.Disposed:
                    Error.Raise("The MAPI system is disposed.");
                    break;
            }
        }

        public virtual void SetObserver(ISyncObjectObserver observer)
        {
            Sync.SetObserver(observer);
        }

        /// <summary>
        /// Always reports 0 here.
        /// </summary>
        public virtual int Usage
        {
            get {return 0;}
        }

        public virtual void Enter([MarshalAs(UnmanagedType.U1)] bool method)
        {
            Sync.Enter(method);
        }

        public virtual void Leave()
        {
            Sync.Leave();
        }

        /// <summary>
        /// Makes the same checks as ThrowIfNotInitialized; MAPIObject.ThrowIfDisposed calls it, so
        /// wrappers also fail while the system is not yet initialized.
        /// </summary>
        public virtual void ThrowIfDisposed()
        {
            switch(CurrentState)
            {
                case States.Loaded:
                    Error.Raise("The MAPI system is not initialized.");
                    break;
                case States.Disposed:
                    Error.Raise("The MAPI system is disposed.");
                    break;
            }
        }

        private static System.Collections.Hashtable ModHash = new System.Collections.Hashtable();
        private States CurrentState;
        private IntPtr Module;
    }


    internal partial class WABObject : IMAPISystemHost
    {
        /// <summary>
        /// Each instance creates its own SyncObject, so locking is per address book object and is
        /// not shared with any MAPISystem.
        /// </summary>
        public unsafe WABObject(IWABObject *wo, IAddrBook *ab)
        {
            Sync = new SyncObject();
            this.wo = wo;
            this.ab = ab;
        }

        public virtual void Enter([MarshalAs(UnmanagedType.U1)] bool method)
        {
            Sync.Enter(method);
        }

        public virtual void Leave()
        {
            Sync.Leave();
        }

        /// <summary>
        /// Only the object pointer is checked; a null ab alone does not count as disposed.
        /// </summary>
        public virtual unsafe void ThrowIfDisposed()
        {
            if(wo == null) Error.Raise("The MAPI system is disposed.");
        }
        

        private SyncObject Sync;
        private unsafe IWABObject *wo;
        private unsafe IAddrBook *ab;
    }
}
