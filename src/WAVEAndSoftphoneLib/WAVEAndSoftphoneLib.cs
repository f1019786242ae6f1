/*
 * Declares .NET views of native COM types so managed code can drive an audio and softphone
 * component. Each extern member has no managed body: the runtime forwards the call to the COM
 * object and converts arguments and results between the two sides. The wave class covers device
 * choice, voice path, mute, volume, file playback and recording. The collection and enumerator
 * types carry lists of variant values. The sink helper takes softphone events from the COM side
 * and passes each one on to a delegate when one is attached.
 */
namespace WAVEAndSoftphoneLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.CustomMarshalers;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// With ComImport, creating this class makes the runtime create the COM object named by the
    /// Guid. ClassInterfaceType.None exposes only the listed interfaces, not a class interface.
    /// </summary>
    [ComImport, Guid("3256BD73-087D-4C8E-ADC2-925AAF3B788E"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class HxVARIANTEnum2Class : IHxVARIANTEnum, HxVARIANTEnum2
    {
        /// <summary>
        /// The collection crosses as a COM interface pointer and start as a plain int; nothing is
        /// checked on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void init([In, MarshalAs(UnmanagedType.Interface)] HxVARIANTCollection2 pCol, [In] int start);
    }

    [ComImport, Guid("1D5F9B3F-5A32-4D91-8DA4-5642663AC7D9"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class HxWave2Class : IHxWave, HxWave2
    {
        /// <summary>
        /// The VARIANT result comes back as object (UnmanagedType.Struct), so callers must cast it
        /// to whatever type the native side put in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object getDeviceNames([In] int deviceType);
        /// <summary>
        /// The name is passed as a BSTR; deviceType is a raw int, with no enum here to limit its
        /// values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern void setDeviceByName([In] int deviceType, [In, MarshalAs(UnmanagedType.BStr)] string name);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getDeviceName([In] int deviceType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern void startVoicePath();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        public virtual extern void stopVoicePath();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void muteInput();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        public virtual extern void unmuteInput();
        /// <summary>
        /// percentOfMax is passed through unchanged, with no range check on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        public virtual extern void setDeviceVolume([In] int deviceType, [In] int percentOfMax);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        public virtual extern int getDeviceVolume([In] int deviceType);
        /// <summary>
        /// looping is an int, not a bool, so the caller passes a number that the native side reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        public virtual extern void playFileToDevice([In] int deviceType, [In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int looping);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void stopPlayingToDevice([In] int deviceType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern void startRecording([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void pauseRecording([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        public virtual extern void stopRecording([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        public virtual extern int getMuteInputState();
        /// <summary>
        /// The DispIds run in one sequence written in mixed bases: 0x10 is 16, following 15, and
        /// 0x15 is 21, following 20.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)]
        public virtual extern void pausePlayingToDevice([In] int deviceType);
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void resumePlayingToDevice([In] int deviceType);
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int getBufferDiscards([In] int deviceType);
        /// <summary>
        /// There is no MarshalAs here, so the interop marshaler converts the bool result using its
        /// COM default.
        /// </summary>
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool isDefaultDevice([In] int deviceType);
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void initialize([In] int mode);
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void shutdown();
    }

    /// <summary>
    /// A managed class, not ComImport, that implements the event interface; FHidden hides it from
    /// type library browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ISoftphoneEvents_SinkHelper : _ISoftphoneEvents
    {
        /// <summary>
        /// Each delegate field is public and stays null until a handler is assigned; each event
        /// method below calls only its own field.
        /// </summary>
        public _ISoftphoneEvents_OnPhoneStateEventHandler m_OnPhoneStateDelegate;
        public _ISoftphoneEvents_OnPhoneDisplayEventHandler m_OnPhoneDisplayDelegate;
        public _ISoftphoneEvents_OnPhoneDTMFDigitEventHandler m_OnPhoneDTMFDigitDelegate;
        public _ISoftphoneEvents_OnMediaRXOpenEventHandler m_OnMediaRXOpenDelegate;
        public _ISoftphoneEvents_OnMediaRxCloseEventHandler m_OnMediaRxCloseDelegate;
        public _ISoftphoneEvents_OnMediaTxOpenEventHandler m_OnMediaTxOpenDelegate;
        public _ISoftphoneEvents_OnMediaTxCloseEventHandler m_OnMediaTxCloseDelegate;
        /// <summary>
        /// Starts at 0, and nothing in this class reads or changes it.
        /// </summary>
        public int m_dwCookie;

        public void OnPhoneState(int status)
        {
            // Without this check, an event raised with no handler attached would throw a
            // NullReferenceException back into the caller.
            if (this.m_OnPhoneStateDelegate != null)
            {
                this.m_OnPhoneStateDelegate(status);
            }
        }

        public void OnPhoneDisplay(string display)
        {
            if (this.m_OnPhoneDisplayDelegate != null)
            {
                this.m_OnPhoneDisplayDelegate(display);
            }
        }

        public void OnPhoneDTMFDigit(string digit)
        {
            if (this.m_OnPhoneDTMFDigitDelegate != null)
            {
                this.m_OnPhoneDTMFDigitDelegate(digit);
            }
        }

        /// <summary>
        /// The media events carry no arguments, so only the fact that the event occurred reaches
        /// the handler.
        /// </summary>
        public void OnMediaRXOpen()
        {
            if (this.m_OnMediaRXOpenDelegate != null)
            {
                this.m_OnMediaRXOpenDelegate();
            }
        }

        public void OnMediaRxClose()
        {
            if (this.m_OnMediaRxCloseDelegate != null)
            {
                this.m_OnMediaRxCloseDelegate();
            }
        }

        public void OnMediaTxOpen()
        {
            if (this.m_OnMediaTxOpenDelegate != null)
            {
                this.m_OnMediaTxOpenDelegate();
            }
        }

        public void OnMediaTxClose()
        {
            if (this.m_OnMediaTxCloseDelegate != null)
            {
                this.m_OnMediaTxCloseDelegate();
            }
        }

        /// <summary>
        /// The constructor is internal, so only this assembly can create helpers. The explicit
        /// assignments match the values the fields would hold by default.
        /// </summary>
        internal _ISoftphoneEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnPhoneStateDelegate = null;
            this.m_OnPhoneDisplayDelegate = null;
            this.m_OnPhoneDTMFDigitDelegate = null;
            this.m_OnMediaRXOpenDelegate = null;
            this.m_OnMediaRxCloseDelegate = null;
            this.m_OnMediaTxOpenDelegate = null;
            this.m_OnMediaTxCloseDelegate = null;
        }
    }

    /// <summary>
    /// Implementing IEnumerable lets foreach walk the COM collection through the GetEnumerator
    /// below.
    /// </summary>
    [ComImport, Guid("7C478705-5FBD-4767-BB59-2F1931B1F1A3"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class HxVARIANTCollection2Class : IHxVARIANTCollection, HxVARIANTCollection2, System.Collections.IEnumerable
    {
        /// <summary>
        /// DispId -4 is the COM new-enum member. The custom marshaler wraps the returned
        /// IEnumVARIANT so it can be used as an IEnumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(EnumeratorToEnumVariantMarshaler))]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 makes this the default member, so late-bound callers can index the object
        /// directly.
        /// </summary>
        [DispId(0)]
        public virtual extern object this[[In] int index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(1)]
        public virtual extern int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        /// <summary>
        /// The value is marshaled as a VARIANT, so any type the marshaler can convert to a VARIANT
        /// is accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.Struct)] object pVal);
    }

    /// <summary>
    /// 4160 is 0x1040, the FDispatchable (0x1000) and FDual (0x40) flags. With no InterfaceType
    /// attribute, the interface is treated as dual.
    /// </summary>
    [ComImport, Guid("EBF4E1EB-F5DE-4331-AEC3-5007F734F73C"), TypeLibType((short) 4160)]
    public interface IHxVARIANTCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// new hides IEnumerable.GetEnumerator so that foreach over this interface reaches the COM
        /// new-enum member.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(EnumeratorToEnumVariantMarshaler))]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// One-based, as COM collections are: the first entry is at 1.
        /// </summary>
        [DispId(0)]
        object this[[In] int index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Struct)] object pVal);
    }

    /// <summary>
    /// This interface derives only from IUnknown, so it cannot be called by late binding. Calls
    /// bind by the order in which members are declared, which must therefore match the native
    /// layout.
    /// </summary>
    [ComImport, Guid("083AA993-A7D0-4EC5-B4C8-79DA9151117B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHxVARIANTEnum
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void init([In, MarshalAs(UnmanagedType.Interface)] HxVARIANTCollection2 pCol, [In] int start);
    }
}
