/*
 * Declares the public contracts of the library: the system with its logon and profile
 * administration, sessions, stores, address books, containers, messages, property access and
 * tables, together with their event codes and flag enums. Wrappers return other wrappers, and the
 * IMAPIFactory members open objects from entry ID bytes. The internal IMAPISystemHost is the link
 * between each native wrapper and the system that created it, and through it wrappers lock, check
 * state and free native memory.
 */
namespace MAPISharp
{
    using System;
    using MAPISharp.Internals;

    /// <summary>
    /// Receives OnEnter and OnLeave from the SyncObject after IMAPISystem.SetObserver passes it on.
    /// </summary>
    public interface ISyncObjectObserver
    {
        void OnEnter();
        void OnLeave();
    }

    public interface IMAPIAdviseSink
    {
        /// <summary>
        /// The managed sink receives the object built from each notification; MAPIAdviseSink casts
        /// the returned int to uint for the native caller.
        /// </summary>
        int OnNotify(object info);
    }

    /// <summary>
    /// MAPISystem and WABObject implement this; MAPIObject uses it to release its pointer, free
    /// error buffers, take and drop the shared lock and check disposal.
    /// </summary>
    internal interface IMAPISystemHost
    {
        unsafe void FreeProws(_SRowSet *rows);
        unsafe void MAPIFreeBuffer(void *ptr);
        /// <summary>
        /// MAPIObject.Dispose passes true here; both shown hosts forward the flag to their
        /// SyncObject unchanged.
        /// </summary>
        void Enter(bool method);
        void Leave();
        void ThrowIfDisposed();
        unsafe void Release(IUnknown *u);
    }

    public interface IMAPISystem : IDisposable
    {
        void Initialize();
        void Uninitialize();
        IMAPISession Logon(MAPILogonFlags flags, string profile, string password);
        IMAPIProfileAdmin AdminProfiles();
        int Usage { get; }
        string ProviderFile { get; }
        void SetObserver(ISyncObjectObserver observer);
    }

    /// <summary>
    /// In MAPIObject, the overload with a Type raises an error if the opened object is not an
    /// instance of that type, and it disposes the object first.
    /// </summary>
    public interface IMAPIFactory
    {
        IMAPIObject OpenEntry(Byte[] id, Type cast);
        IMAPIObject OpenEntry(Byte[] id);
    }
}

namespace MAPISharp
{
    using System;
    using System.Runtime.InteropServices;

    public interface IMAPIAddressBook : IMAPIProp, IMAPIFactory
    {
        byte[] GetPersonalAddressBook();
        byte[] GetDefaultDirectory();
        object Advise(byte[] id, IMAPIAdviseSink sink, MAPIObjectEventCode mask); 
        void Cancel(object ticket);
        void Details(byte[] id);
    }

    public interface IMAPIContainer : IMAPIProp, IMAPIFactory
    {
        IMAPITable GetContentsTable();
        IMAPITable GetHierarchyTable();
    }

    public interface IMAPIMessage : IMAPIProp
    {
        IMAPITable GetRecipientTable();
    }

    public interface IMAPIProfileAdmin : IMAPIObject
    {
        IMAPITable GetProfileTable();
    }

    public interface IMAPIProp : IMAPIObject
    {
        MAPICell[] GetProps(int[] props);
        int[] GetPropList();
        void Complete(ref MAPITagName tagname);
        void GetTagsFromNames(MAPITagName[] names, [MarshalAs(UnmanagedType.U1)] bool create);
    }

    public interface IMAPITable : IMAPIObject
    {
        void SetColumns(int[] tags);
        MAPIRow[] QueryRows(int count);
        int GetRowCount();
        void Reset();
        object Advise(IMAPIAdviseSink sink);
        void Cancel(object ticket);
    }

    /// <summary>
    /// Sequential values and not bit flags, unlike MAPIObjectEventCode.
    /// </summary>
    public enum MAPITableEventCode
    {
        Changed         = 0x00000001,
        Error           = 0x00000002,
        RowAdded        = 0x00000003,
        RowDeleted      = 0x00000004,
        RowModified     = 0x00000005,
        SortDone        = 0x00000006,
        RestrictDone    = 0x00000007,
        SetColumnsDone  = 0x00000008,
        Reload          = 0x00000009,
    }

    public struct MAPICell
    {
        public int      Tag;
        public Object   Value;
    }

    public struct MAPIRow
    {
        public MAPICell[]  Cells;
    }

    public interface IMAPISession : IMAPIObject, IMAPIFactory
    {
        IMAPITable GetStoreTable();
        IMAPIStore OpenStore(byte[] id);
        IMAPIAddressBook OpenAddressBook();
        object Advise(byte[] id, IMAPIAdviseSink sink, MAPIObjectEventCode mask); 
        object Advise(IMAPIAdviseSink sink);
        void Cancel(object ticket);
        [return: MarshalAs(UnmanagedType.U1)]
        bool CompareEntryIDs(byte[] id0, byte[] id1);
        IMAPITable GetStatusTable();
    }

    public enum MAPIObjectEventCode
    {
        Copied              = 0x00000040,
        Moved               = 0x00000020,
        Modified            = 0x00000010,
        Deleted             = 0x00000008,
        Created             = 0x00000004,
        /// <summary>
        /// All combines the five bits into 0x7C, so it can serve as an Advise mask.
        /// </summary>
        All                 = Copied | Moved | Modified | Deleted | Created,
    }

    public enum MAPIAccessFlags
    {
        None                = 0x00000000,
        Modify              = 0x00000001,
        Read                = 0x00000002,
        /// <summary>
        /// Write (0x39) is Create (0x38) with the Modify bit (0x01) added, so the two share three
        /// bits.
        /// </summary>
        Write               = 0x00000039,
        Create              = 0x00000038,
    }

    public enum MAPIContainerFlags
    {
        None                = 0x00000000,
        Recipients          = 0x00000001,
        SubContainers       = 0x00000002,
        Modifiable          = 0x00000004,
        Unmodifiable        = 0x00000008,
        NotDefault          = 0x00000020,
    }

    public interface IMAPIStore : IMAPIProp, IMAPIFactory
    {
        IMAPITable GetReceiveFolderTable();
        object Advise(byte[] id, IMAPIAdviseSink sink, MAPIObjectEventCode mask); 
        void Cancel(object ticket);
    }
}

namespace MAPISharp
{
    using System;

    /// <summary>
    /// Single-bit values that can be combined with bitwise OR, for example OpenNewSession |
    /// UseDefaultProfile = 0x42.
    /// </summary>
    public enum MAPILogonFlags
    {
        None                = 0,
        OpenSharedSession   = 0x00000008,
        OpenNewSession      = 0x00000002,
        UseDefaultProfile   = 0x00000040,
        UseExplicitProfile  = 0x00000010,
        PromptForProfile    = 0x00000001,
        PromptForPassword   = 0x00020000,
        ShortTimeout        = 0x00100000
    }
}
