#pragma warning disable 1591

namespace WAVEAndSoftphoneLib
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// The flags on this interface mark it as dual and dispatchable. With no InterfaceType
    /// attribute, a ComImport interface is treated as dual, so managed calls go through vtable
    /// slots in declaration order. Moving, adding or removing a member here shifts every later
    /// slot, even if the DispIds stay the same. Most members pick a device with an int deviceType,
    /// which is passed through unchanged.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("518454E4-5142-4BF9-9288-277651409218")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IHxWave
    {
        
        /// <summary>
        /// The return value is marshaled as UnmanagedType.Struct, meaning a VARIANT, and reaches
        /// managed code as object. Callers must test the runtime type of what they get before
        /// casting it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object getDeviceNames([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        /// <summary>
        /// The name crosses as a BSTR. The managed side does no checking, so any failure is
        /// reported by the native object, which surfaces as an exception from the interop call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void setDeviceByName([System.Runtime.InteropServices.InAttribute()] int deviceType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string name);
        
        /// <summary>
        /// The string comes back as a BSTR that the marshaler turns into a managed string and then
        /// frees.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string getDeviceName([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        /// <summary>
        /// This call takes no arguments, so it relies on whatever device selection and
        /// initialization the native object already holds.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void startVoicePath();
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void stopVoicePath();
        
        /// <summary>
        /// This call and unmuteInput take no arguments. getMuteInputState reads the current state
        /// back as an int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void muteInput();
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void unmuteInput();
        
        /// <summary>
        /// percentOfMax is a plain int with no range check on this side, so values outside the
        /// expected span reach the native code as they are.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void setDeviceVolume([System.Runtime.InteropServices.InAttribute()] int deviceType, [System.Runtime.InteropServices.InAttribute()] int percentOfMax);
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int getDeviceVolume([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        /// <summary>
        /// looping is an int rather than a bool, so the flag crosses as a 32-bit integer. Any
        /// nonzero value is whatever the native code makes of it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void playFileToDevice([System.Runtime.InteropServices.InAttribute()] int deviceType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename, [System.Runtime.InteropServices.InAttribute()] int looping);
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void stopPlayingToDevice([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        /// <summary>
        /// The recording calls take a filename each time, including pause and stop. Each filename
        /// is marshaled as its own BSTR on every call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void startRecording([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void pauseRecording([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void stopRecording([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        
        /// <summary>
        /// The state is returned as an int, not a bool, so callers compare it with numbers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int getMuteInputState();
        
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void pausePlayingToDevice([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void resumePlayingToDevice([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        /// <summary>
        /// The return is a plain int for the given deviceType.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int getBufferDiscards([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        /// <summary>
        /// Without MarshalAs, a bool return in a COM interface is marshaled as VARIANT_BOOL, not a
        /// 4-byte Win32 BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool isDefaultDevice([System.Runtime.InteropServices.InAttribute()] int deviceType);
        
        /// <summary>
        /// mode is passed as a raw int. This call and shutdown bracket the object's use from the
        /// managed side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void initialize([System.Runtime.InteropServices.InAttribute()] int mode);
        
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void shutdown();
    }
    
    /// <summary>
    /// Softphone Interface
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("1B68EF6D-06FC-4C39-9963-E2124BD43F89")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4288)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface ISoftphone
    {
        
        /// <summary>
        /// Five BSTR arguments in a fixed order: switch address, adapter address, number,
        /// registration access code and replacement access code. They are all strings, so swapping
        /// two of them still compiles but sends the wrong values.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Register([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSwitchIPAddress, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strAdapterIPAddress, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strNumber, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strRegistrationAccessCode, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strReplacementAccessCode);
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Deregister();
        
        /// <summary>
        /// This call and OnHook take no arguments. Progress is reported back through the
        /// OnPhoneState event, not through a return value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OffHook();
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnHook();
        
        /// <summary>
        /// The key crosses as the underlying int of tagKEYID. Any int cast to the enum is sent as
        /// well, even one with no named member.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SendKey([System.Runtime.InteropServices.InAttribute()] tagKEYID keyPress);
        
        /// <summary>
        /// All digits go as one BSTR in a single call, unlike SendKey, which sends one key code per
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SendDTMF([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string dtmfDigits);
        
        /// <summary>
        /// No path argument is declared, so the managed side cannot choose the path through this
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetLogPath();
        
        /// <summary>
        /// level is a raw int with no enum here to limit its range.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetLoggingLevel([System.Runtime.InteropServices.InAttribute()] int level);
    }
    
    /// <summary>
    /// Softphone Events
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4096)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.GuidAttribute("58DFC91C-3938-48AF-B715-7414A32AC5F9")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface _ISoftphoneEvents
    {
        
        /// <summary>
        /// InterfaceType 2 makes this interface IDispatch-only. The native source calls it by
        /// DispId, so these numbers, not the declaration order, must match what the native object
        /// fires. status is a raw int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPhoneState([System.Runtime.InteropServices.InAttribute()] int status);
        
        /// <summary>
        /// The display text arrives as a BSTR and is converted to a managed string before handlers
        /// see it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPhoneDisplay([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string display);
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPhoneDTMFDigit([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string digit);
        
        /// <summary>
        /// This event and the three that follow carry no data. They only signal that the receive or
        /// transmit media path opened or closed.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMediaRXOpen();
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMediaRxClose();
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMediaTxOpen();
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMediaTxClose();
    }
    
    /// <summary>
    /// ComVisible(false) keeps these delegates out of anything exported to COM. Each delegate's
    /// parameters mirror the event method of the same name, including its BStr marshaling, so
    /// handlers attached to SoftphoneClass events fit the dispatch signatures.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ISoftphoneEvents_OnPhoneStateEventHandler([System.Runtime.InteropServices.InAttribute()] int status);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ISoftphoneEvents_OnPhoneDisplayEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string display);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ISoftphoneEvents_OnPhoneDTMFDigitEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string digit);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ISoftphoneEvents_OnMediaRXOpenEventHandler();
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ISoftphoneEvents_OnMediaRxCloseEventHandler();
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ISoftphoneEvents_OnMediaTxOpenEventHandler();
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ISoftphoneEvents_OnMediaTxCloseEventHandler();
    
    /// <summary>
    /// Simple SoundPlayer
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("6C0C2CCD-693C-45BB-B8C7-FFA2B2B6152D")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface ISoundPlayer
    {
        
        /// <summary>
        /// repeat and pause are plain ints passed straight to the native player. The managed side
        /// gives them no units or range.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void play([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename, [System.Runtime.InteropServices.InAttribute()] int repeat, [System.Runtime.InteropServices.InAttribute()] int pause);
        
        /// <summary>
        /// Takes no arguments and acts on whatever the object is currently playing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void stop();
    }

    /// <summary>
    /// Softphone Interface
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("D49D5122-F17B-4020-8AAC-AD420BB9C053")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("WAVEAndSoftphoneLib._ISoftphoneEvents\0\0")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public class SoftphoneClass : ISoftphone, Softphone, _ISoftphoneEvents_Event
    {
        
        /// <summary>
        /// SoftphoneClass is ComImport with ClassInterface 0, which means no generated class
        /// interface. Creating it with new makes the runtime create the native COM object by this
        /// class's GUID. Each extern member here forwards to that object with the same DispId and
        /// marshaling as ISoftphone.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Register([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSwitchIPAddress, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strAdapterIPAddress, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strNumber, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strRegistrationAccessCode, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strReplacementAccessCode);

        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Deregister();

        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OffHook();

        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OnHook();

        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SendKey([System.Runtime.InteropServices.InAttribute()] tagKEYID keyPress);

        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SendDTMF([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string dtmfDigits);

        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetLogPath();

        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetLoggingLevel([System.Runtime.InteropServices.InAttribute()] int level);

        /// <summary>
        /// These extern events are wired by the runtime to the source interface named in
        /// ComSourceInterfaces. That list is null-separated and ends with a double null. Adding a
        /// handler subscribes to the native object's events, and removing the last one
        /// unsubscribes.
        /// </summary>
        public virtual extern event _ISoftphoneEvents_OnPhoneStateEventHandler OnPhoneState;

        public virtual extern event _ISoftphoneEvents_OnPhoneDisplayEventHandler OnPhoneDisplay;

        public virtual extern event _ISoftphoneEvents_OnPhoneDTMFDigitEventHandler OnPhoneDTMFDigit;

        public virtual extern event _ISoftphoneEvents_OnMediaRXOpenEventHandler OnMediaRXOpen;

        public virtual extern event _ISoftphoneEvents_OnMediaRxCloseEventHandler OnMediaRxClose;

        public virtual extern event _ISoftphoneEvents_OnMediaTxOpenEventHandler OnMediaTxOpen;

        public virtual extern event _ISoftphoneEvents_OnMediaTxCloseEventHandler OnMediaTxClose;
    }

    /// <summary>
    /// Simple SoundPlayer
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("F42691FA-CCDC-4A9C-9F49-340B35123318")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public class SoundPlayer2Class : ISoundPlayer, SoundPlayer2
    {
        
        /// <summary>
        /// SoundPlayer2Class is ComImport with ClassInterface 0, so new creates the native player.
        /// play forwards to it with the same argument order and marshaling as ISoundPlayer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void play([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename, [System.Runtime.InteropServices.InAttribute()] int repeat, [System.Runtime.InteropServices.InAttribute()] int pause);

        
        /// <summary>
        /// stop forwards through DispId 2, matching ISoundPlayer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void stop();
    }

    /// <summary>
    /// Members without a value take the previous member's value plus one, so the numbers depend on
    /// declaration order. Inserting a member inside a run shifts every later implicit value, and
    /// the native side would then receive different codes.
    /// </summary>
    public enum tagKEYID
    {
        /// <summary>
        /// DIGIT_1 is 25, so the run counts DIGIT_2 as 26 up to DIGIT_9 as 33. After that come STAR
        /// 34, DIGIT_0 35 and POUND 36, so zero follows star rather than coming before one.
        /// </summary>
        KEYID_DIGIT_1 = 25,
        KEYID_DIGIT_2,
        KEYID_DIGIT_3,
        KEYID_DIGIT_4,
        KEYID_DIGIT_5,
        KEYID_DIGIT_6,
        KEYID_DIGIT_7,
        KEYID_DIGIT_8,
        KEYID_DIGIT_9,
        KEYID_DIGIT_STAR,
        KEYID_DIGIT_0,
        KEYID_DIGIT_POUND,
        /// <summary>
        /// Reset to 1, so LINE_1 through LINE_14 take 1 through 14 with no gaps.
        /// </summary>
        KEYID_LINE_1 = 1,
        KEYID_LINE_2,
        KEYID_LINE_3,
        KEYID_LINE_4,
        KEYID_LINE_5,
        KEYID_LINE_6,
        KEYID_LINE_7,
        KEYID_LINE_8,
        KEYID_LINE_9,
        KEYID_LINE_10,
        KEYID_LINE_11,
        KEYID_LINE_12,
        KEYID_LINE_13,
        KEYID_LINE_14,
        /// <summary>
        /// SOFTKEY_1 is 37, directly after POUND at 36, so SOFTKEY_2 and SOFTKEY_3 take 38 and 39
        /// without overlapping the digit run.
        /// </summary>
        KEYID_SOFTKEY_1 = 37,
        KEYID_SOFTKEY_2,
        KEYID_SOFTKEY_3,
        /// <summary>
        /// The remaining members are explicit. HOLD is 15, MICROPHONE 18, SPEAKER 19, CANCEL 20,
        /// SUPERKEY 22, APPLICATION 23 and MESSAGE 24. Values 16 and 17 have no name.
        /// </summary>
        KEYID_MESSAGE = 24,
        KEYID_HOLD = 15,
        KEYID_SPEAKER = 19,
        KEYID_MICROPHONE = 18,
        KEYID_APPLICATION = 23,
        KEYID_SUPERKEY = 22,
        KEYID_CANCEL = 20,
        /// <summary>
        /// 0x15 is 21, which places TRANSFER between CANCEL at 20 and SUPERKEY at 22. No two
        /// members share a value.
        /// </summary>
        KEYID_TRANSFER = 0x15
    }

}

#pragma warning restore 1591
