/*
 * Exposes switch operations as int-returning methods over Module1 calls. Most methods check that
 * the shared handle m_hPBX is set and that the monitor or string arguments are present, copy
 * strings into unmanaged ANSI buffers that are freed in finally blocks, and return the Module1
 * status unchanged. Fixed codes come back otherwise: 1225 with no handle, 1227 for a zero monitor,
 * and 1215 for any caught exception. _HandleError clears the handle, so later calls fail fast
 * until a reconnect succeeds. _AutoReconnect starts a background thread that retries OpenPBX2
 * every three minutes and then raises Reconnected; Reconnect makes one synchronous attempt with
 * the same stored arguments. StopMonitor and the four ACD methods lock the instance; the other
 * methods do not.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;
using SyriFen.Threading;
using System.Diagnostics;
using Thread = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;
using Monitor = System.Threading.Monitor;

#endregion

namespace SyriFen.Research.MiTaiClassLib
{
	public unsafe partial class MiTai : SyriFen.Research.MiTaiClassLib.IMiTAIdotNET2
	{
		/// <summary>
		/// m_state holds one of these three values. reconnectThread only loops when it reads
		/// STATE_DISCONNECTED, and it sets STATE_RECONNECTING before looping, so a later thread
		/// that finds RECONNECTING does nothing.
		/// </summary>
		public const int STATE_DISCONNECTED = 100;
		public const int STATE_RECONNECTING = 200;
		public const int STATE_CONNECTED = 300;
		public const int DeviceTypeVoiceSet = 9212;
		public const int DeviceTypeMulticallGroup = 9208;
		public const int DeviceTypeKeyline = 9211;

		/// <summary>
		/// Only stored and returned by the AutoReconnect property; the reconnect thread itself is
		/// started by _AutoReconnect, not by setting this flag.
		/// </summary>
		private bool m_bAutoReconn;
		/// <summary>
		/// Null makes every handle-checking method return 1225. _HandleError sets it back to null.
		/// </summary>
		private uint* m_hPBX;
		/// <summary>
		/// Kept with m_bestAdapterFinder so that Reconnect and reconnectThread can call OpenPBX2
		/// again with the same arguments. The constructor starts them as an empty string and null.
		/// </summary>
		private string m_nsPBXIP;
		private BestAdapterFinderDelegate m_bestAdapterFinder;
		private int m_state;
		private MiTaiCommStatus m_commStatus;
		private MiTaiEventDelegate m_mted;
		/// <summary>
		/// reconnectThread replaces this with a new SharedQueue, so a reference read earlier from
		/// SharedEventQueue is no longer the instance's queue after a reconnect.
		/// </summary>
		private SharedQueue m_sq;
		private Semaphore m_errorLock;
		/// <summary>
		/// reconnectThread proceeds only when AquireLockNoWait on this returns true, and it calls
		/// Signal on it when it finishes.
		/// </summary>
		private Semaphore m_reconnectLock;
		/// <summary>
		/// Backing delegates for the Disconnected and Reconnected events; null while no handler is
		/// attached.
		/// </summary>
		private __Delegate_Disconnected m_disconnected;
		private __Delegate_Reconnected m_reconnected;

		/// <summary>
		/// Starts in STATE_DISCONNECTED with no handle, no callbacks, an empty address and a fresh
		/// event queue; both semaphores are created with 0.
		/// </summary>
		public MiTai() : base()
		{
			m_disconnected = null;
			m_reconnected = null;
			m_sq = new SharedQueue();
			m_commStatus = MiTaiCommStatus.Instance();
			m_state = MiTai.STATE_DISCONNECTED;
			m_bAutoReconn = false;
		#pragma warning disable 612, 618
			m_nsPBXIP = "";
		#pragma warning restore 612, 618
			m_bestAdapterFinder = null;
			m_errorLock = new Semaphore(0);
			m_reconnectLock = new Semaphore(0);
		}
		
		/// <summary>
		/// The setter replaces the queue outright. reconnectThread also replaces it, and items left
		/// in the old queue are not carried over.
		/// </summary>
		public SharedQueue SharedEventQueue
		{
			get
			{
				return m_sq;
			}
			set
			{
				m_sq = value;
			}
		}


		/// <summary>
		/// Invokes the Disconnected handlers synchronously on the caller's thread; does nothing
		/// when there are no subscribers.
		/// </summary>
		public void Fire_Disconnected()
		{
			if (m_disconnected != null)
			{
				m_disconnected();
			}
		}

		unsafe public string IP
		{
			get
			{
		#pragma warning disable 612, 618
				return m_nsPBXIP;
		#pragma warning restore 612, 618
			}
		}

		/// <summary>
		/// Wraps the raw handle; gives IntPtr.Zero while m_hPBX is null, for example after
		/// _HandleError.
		/// </summary>
		unsafe public IntPtr PbxHandle
		{
			get
			{
				return new IntPtr(m_hPBX);
			}
		}
		
		unsafe public bool AutoReconnect
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				return m_bAutoReconn;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				m_bAutoReconn = value;
			}
		}

		#region External functions

		/// <summary>
		/// Returns immediately; the work runs on a named background thread, which does not keep the
		/// process alive. Threads started while AquireLockNoWait fails, or while m_state is not
		/// STATE_DISCONNECTED, return without doing any work.
		/// </summary>
		unsafe public void _AutoReconnect()
		{
			Thread newThread;

			newThread = new Thread(new ThreadStart(reconnectThread));
		#pragma warning disable 612, 618
			newThread.IsBackground = true;
		#pragma warning restore 612, 618
			newThread.Name = "MiTAIdotNET reconnect thread";
			newThread.Start();
		}

		/// <summary>
		/// Must happen before _AutoReconnect can have an effect, because reconnectThread only loops
		/// when m_state equals STATE_DISCONNECTED.
		/// </summary>
		unsafe public void _SetStateDisconnected()
		{
			m_state = STATE_DISCONNECTED;
		}
		
		/// <summary>
		/// Clearing the handle first makes every handle-checking method called from now on return
		/// 1225 at once, instead of passing the old handle to Module1. The rest runs on a
		/// background thread, so this returns immediately.
		/// </summary>
		unsafe public void _HandleError()
		{
			m_hPBX = null;
			Thread newThread;
			
			newThread = new Thread(new ThreadStart(handleErrorThread));
			newThread.IsBackground = true;
			newThread.Name = "MiTAIdotNET handle error thread";
			newThread.Start();
		}

		#region Error texts

		/// <summary>
		/// The pointer from SXGetText is read as a null-terminated ANSI string; a null pointer
		/// gives a null string.
		/// </summary>
		unsafe virtual public string ErrorText(int error)
		{
			SByte* cp = Module1.SXGetText(2012, error, 0);
			IntPtr ip = new IntPtr(cp);
			return Marshal.PtrToStringAnsi(ip);
		}

		#endregion

		#region Initialization functions

		/// <summary>
		/// This implementation makes no call and always returns 1207; Reconnect and reconnectThread
		/// connect through OpenPBX2 instead.
		/// </summary>
		virtual public int OpenPBX(string pbxIP)
		{
			return 1207;
		}

		/// <summary>
		/// Makes one synchronous attempt with the stored address and adapter finder. Reconnected is
		/// raised only when OpenPBX2 returns 0; any other code is returned unchanged and no event
		/// fires.
		/// </summary>
		public int Reconnect()
		{
			int ret = OpenPBX2(m_nsPBXIP, m_bestAdapterFinder);
			if (ret == 0)
			{
				// Copying the delegate first means a handler removed on another thread between the
				// null check and the call cannot cause a null invocation.
				__Delegate_Reconnected t = m_reconnected;

				if (t != null)
				{
					t();
				}
			}
			return ret;
		}
		
		unsafe virtual public string GetMiTAIClientVersion()
		{
			SByte* cp = Module1.SXVersion();
			IntPtr ip = new IntPtr(cp);
			return Marshal.PtrToStringAnsi(ip);
		}
		
		unsafe virtual public string GetSwitchVersion()
		{
			IntPtr ip = new IntPtr(0);
			return Marshal.PtrToStringAnsi(ip);
		}

		/// <summary>
		/// Replaces any earlier callback; passing null clears it.
		/// </summary>
		public void SetEventCallback(MiTaiEventDelegate mted)
		{
			m_mted = mted;
		}

		public MiTaiEventDelegate EventCallback
		{
			get
			{
				return m_mted;
			}
		}

		#endregion
		
		#region Monitor monitoring functions

		/// <summary>
		/// The handle is checked before the monitor, so with both missing the result is 1225.
		/// numLines is written only on the success path, which returns 0.
		/// </summary>
		unsafe virtual public int GetNumberOfLines(int groupMonitor, ref int numLines)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (groupMonitor == 0)
					return 1227;
				numLines = Module1.SX_IsMultiCallGroup(groupMonitor);
				return 0;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}
		
		/// <summary>
		/// Unlike most methods here, the monitor is checked before the handle, so a zero monitor
		/// yields 1227 even without a handle. devType is written only on success.
		/// </summary>
		unsafe virtual public int GetDeviceType(int monitorObj, ref int devType)
		{
			int ret;
			IntPtr ip = new IntPtr(monitorObj);

			if (ip == IntPtr.Zero)
				return 1227;
			if (m_hPBX == null)
				return 1225;
			try
			{
				devType = Module1.SX_DeviceType(monitorObj);
				return 0;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				ret = 1215;
			}
			return ret;
		}
		
		/// <summary>
		/// The status from SXMonitorDeviceFeatures is returned directly, so any non-zero native
		/// code reaches the caller unchanged.
		/// </summary>
		unsafe virtual public int AddFeatureMonitor(int callMonitor)
		{
			int ret;
			try
			{
				if (m_hPBX == null)
					return 1225;
				IntPtr ip = new IntPtr(callMonitor);
				if (ip == IntPtr.Zero)
					return 1227;
				ret = Module1.SXMonitorDeviceFeatures(2042, callMonitor, 2048, m_hPBX, 0);
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				ret = 1215;
			}
			return ret;
		}
		
		unsafe virtual public int StopFeatureMonitor(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				IntPtr ip = new IntPtr(hMon);
				if (ip == IntPtr.Zero)
					return 1227;
				return Module1.SXStopMonitorDeviceFeatures(hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}

		/// <summary>
		/// Takes the same instance lock as the ACD methods below, so these calls cannot interleave
		/// with them. Monitor.Exit in finally runs on every return path, including the early 1225
		/// and 1227 returns.
		/// </summary>
		unsafe virtual public int StopMonitor(int hMon)
		{
			try
			{
				Monitor.Enter(this);
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXStopMonitor(hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		unsafe virtual public int StopAllMonitors(Array hFeaMons, Array hMons)
		{
			return -1;
		}

		#endregion

		#region Call control functions

		/// <summary>
		/// Only a null dest_dn is rejected here; an empty string is copied and passed on. The ANSI
		/// copy is freed in the inner finally even when SXMakeCall throws, and the outer catch then
		/// turns the exception into 1215.
		/// </summary>
		unsafe virtual public int MakeCall(int hMon, string dest_dn)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				if (dest_dn == null)
					return 1291;
				IntPtr ip_dest_dn = IntPtr.Zero;
				try
				{
					ip_dest_dn = Marshal.StringToHGlobalAnsi(dest_dn);
					return Module1.SXMakeCall(2048, m_hPBX, 2042, hMon, 2029, (SByte*)ip_dest_dn.ToPointer(), 0);
				}
				finally
				{
					if (ip_dest_dn != IntPtr.Zero) Marshal.FreeHGlobal(ip_dest_dn);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// A missing or empty account code returns 1215, the same value the catch returns for
		/// exceptions. Both buffers start as IntPtr.Zero, so the finally frees only those already
		/// allocated: if the second StringToHGlobalAnsi throws, only ip_dest_dn is freed.
		/// </summary>
		unsafe virtual public int MakeCallWithAccountCode(int hMon, string dest_dn, string accountCode)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				if (dest_dn == null)
					return 1291;
				if (dest_dn.Length == 0)
					return 1291;
				if (accountCode == null)
					return 1215;
				if (accountCode.Length == 0)
					return 1215;
				IntPtr ip_dest_dn = IntPtr.Zero;
				IntPtr ip_accountCode = IntPtr.Zero;
				try
				{
					ip_dest_dn = Marshal.StringToHGlobalAnsi(dest_dn);
					ip_accountCode = Marshal.StringToHGlobalAnsi(accountCode);
					return Module1.SXMakeCall(2048, m_hPBX, 2042, hMon, 2029, (SByte*)ip_dest_dn.ToPointer(), 2030, (SByte*)ip_accountCode.ToPointer(), 0);
				}
				finally
				{
					if (ip_dest_dn != IntPtr.Zero) Marshal.FreeHGlobal(ip_dest_dn);
					if (ip_accountCode != IntPtr.Zero) Marshal.FreeHGlobal(ip_accountCode);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// Like the other single-monitor call operations below, this checks the handle, then the
		/// monitor, and returns the native status unchanged.
		/// </summary>
		unsafe virtual public int AnswerCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXAnswerCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}

		unsafe virtual public int HoldCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXHoldCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int RetrieveCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXRetrieveCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}

		unsafe virtual public int ClearCall(int hMon)
		{
			try
			{
				// Reads m_hPBX once, so a concurrent _HandleError that sets it to null between the
				// check and the call cannot send a null handle to SXClearCall.
				uint* pbx = m_hPBX;
				if (pbx == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXClearCall(2048, pbx, 2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int ClearCallByID(int hMon, uint callID)
		{
			try
			{
				uint *pbx = m_hPBX;
				if (pbx == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				// Same as ClearCall, but also passes callID with the 2023 argument.
				return Module1.SXClearCall(2048, pbx, 2042, hMon, 2023, callID, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int CamponCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXCamponCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// A null or empty destination returns 1279 here, while MakeCall and ConsultationCall
		/// return 1291 for the same input.
		/// </summary>
		unsafe virtual public int RedirectCall(int hMon, string dest_dn)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				if (dest_dn == null)
					return 1279;
				if (dest_dn.Length == 0)
					return 1279;
				IntPtr ip_dest_dn = IntPtr.Zero;
				try
				{
					ip_dest_dn = Marshal.StringToHGlobalAnsi(dest_dn);
					return Module1.SXRedirectCall(2042, hMon, 2029, (SByte *)ip_dest_dn.ToPointer(), 0);
				}
				finally
				{
					if (ip_dest_dn != IntPtr.Zero) Marshal.FreeHGlobal(ip_dest_dn);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int ConsultationCall(int hMon, string dest_dn)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				if (dest_dn == null)
					return 1291;
				if (dest_dn.Length == 0)
					return 1291;
				IntPtr ip_dest_dn = IntPtr.Zero;
				try
				{
					ip_dest_dn = Marshal.StringToHGlobalAnsi(dest_dn);
					return Module1.SXConsultationCall(2042, hMon, 2029, (SByte*)ip_dest_dn.ToPointer(), 0);
				}
				finally
				{
					if (ip_dest_dn != IntPtr.Zero) Marshal.FreeHGlobal(ip_dest_dn);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int MakeConferenceCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXConferenceCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}

		unsafe virtual public int AlternateCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXAlternateCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int TradeCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXTradeCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int TransferCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXTransferCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int SplitConferenceCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXSplitConferenceCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int CancelConsultationCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXCancelConsCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}

		/// <summary>
		/// digits follow the same null-or-empty rule as RedirectCall and return 1279.
		/// </summary>
		unsafe virtual public int OutpulseDigits(int hMon, string digits)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				if (digits == null)
					return 1279;
				if (digits.Length == 0)
					return 1279;
				IntPtr ip_digits = IntPtr.Zero;
				try
				{
					ip_digits = Marshal.StringToHGlobalAnsi(digits);
					return Module1.SXOutpulseDigits(2042, hMon, 2047, (SByte *)ip_digits.ToPointer(), 0);
				}
				finally
				{
					if (ip_digits != IntPtr.Zero) Marshal.FreeHGlobal(ip_digits);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int IntrudeCall(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXIntrudeCall(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int SetCallMeBack(int hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				return Module1.SXSetCallMeBack(2042, hMon, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}

		unsafe virtual public int SetAccountCode(int hMon, string accountCode)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				if (accountCode == null)
					return 1279;
				if (accountCode.Length == 0)
					return 1279;
				IntPtr ip_accountCode = IntPtr.Zero;
				try
				{
					ip_accountCode = Marshal.StringToHGlobalAnsi(accountCode);
					return Module1.SXSetAccountCode(2042, hMon, 2030, (SByte *)ip_accountCode.ToPointer(), 0);
				}
				finally
				{
					if (ip_accountCode != IntPtr.Zero)
						Marshal.FreeHGlobal(ip_accountCode);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// Null targets become empty strings so that all five can be copied. A target's flag is 1
		/// only when its Set bool is true and its string is non-empty; for example, busyExternalSet
		/// true with "" still sends 0.
		/// </summary>
		unsafe virtual public int SetCallForward(string dn, string unconditional, [MarshalAs(UnmanagedType.U1)] bool unconditionalSet, string busyExternal, [MarshalAs(UnmanagedType.U1)] bool busyExternalSet, string busyInternal, [MarshalAs(UnmanagedType.U1)] bool busyInternalSet, string naExternal, [MarshalAs(UnmanagedType.U1)] bool naExternalSet, string naInternal, [MarshalAs(UnmanagedType.U1)] bool naInternalSet)
		{
			try
			{
				int ret;
				if (dn == null)
					return 1291;
				if (dn.Length == 0)
					return 1291;
				if (m_hPBX == null)
					return 1225;
				if (null == unconditional)
					unconditional = "";
				if (null == busyExternal)
					busyExternal = "";
				if (null == busyInternal)
					busyInternal = "";
				if (null == naExternal)
					naExternal = "";
				if (null == naInternal)
					naInternal = "";
				int status =0;
				int fwUnconditional=0;
				int fwBusyExternal=0;
				int fwBusyInternal=0;
				int fwNaInternal=0;
				int fwNaExternal=0;

				if (unconditionalSet && unconditional.Length > 0)
					fwUnconditional = 1;
				if (busyExternalSet && busyExternal.Length > 0)
					fwBusyExternal = 1;
				if (busyInternalSet && busyInternal.Length > 0)
					fwBusyInternal = 1;
				if (naInternalSet && naInternal.Length > 0)
					fwNaInternal = 1;
				if (naExternalSet && naExternal.Length > 0)
					fwNaExternal = 1;
				IntPtr ip_unconditional = IntPtr.Zero;
				IntPtr ip_busyExternal = IntPtr.Zero;
				IntPtr ip_busyInternal = IntPtr.Zero;
				IntPtr ip_naExternal = IntPtr.Zero;
				IntPtr ip_naInternal = IntPtr.Zero;
				IntPtr ip_dn = IntPtr.Zero;
				try
				{
					ip_unconditional = Marshal.StringToHGlobalAnsi(unconditional);
					ip_busyExternal = Marshal.StringToHGlobalAnsi(busyExternal);
					ip_busyInternal = Marshal.StringToHGlobalAnsi(busyInternal);
					ip_naExternal = Marshal.StringToHGlobalAnsi(naExternal);
					ip_naInternal = Marshal.StringToHGlobalAnsi(naInternal);
					ip_dn = Marshal.StringToHGlobalAnsi(dn);
					// When unconditionalSet is false, the four conditional settings go first in
					// the order 2088, 2089, 2086, 2087, and the first non-zero status is returned
					// with the later ones unsent. For example, if the 2086 call returns 5, the
					// method returns 5 and neither 2087 nor 2090 is sent. When unconditionalSet is
					// true, only the final call is made.
					if(!unconditionalSet)
					{
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2029, (SByte *)ip_dn.ToPointer(), 2088, fwBusyExternal, (SByte *)ip_busyExternal.ToPointer(), 0);
						if (0 != status)
							return status;
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2029, (SByte *)ip_dn.ToPointer(), 2089, fwBusyInternal, (SByte *)ip_busyInternal.ToPointer(), 0);
						if (0 != status)
							return status;
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2029, (SByte *)ip_dn.ToPointer(), 2086, fwNaExternal, (SByte *)ip_naExternal.ToPointer(), 0);
						if (0 != status)
							return status;
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2029, (SByte *)ip_dn.ToPointer(), 2087, fwNaInternal, (SByte *)ip_naInternal.ToPointer(), 0);
						if (0 != status)
							return status;
					}
					// Always the last call. When unconditionalSet is false, fwUnconditional is 0,
					// so this call then carries flag 0 along with the unconditional text.
					ret = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2029, (SByte *)ip_dn.ToPointer(), 2090, fwUnconditional, (SByte *)ip_unconditional.ToPointer(), 0);
				}
				finally
				{
					// The finally also runs on the early returns above, so every allocated buffer
					// is freed whichever call stopped the sequence.
					if (ip_unconditional != IntPtr.Zero) Marshal.FreeHGlobal(ip_unconditional);
					if (ip_busyExternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_busyExternal);
					if (ip_busyInternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_busyInternal);
					if (ip_naExternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_naExternal);
					if (ip_naInternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_naInternal);
					if (ip_dn != IntPtr.Zero) Marshal.FreeHGlobal(ip_dn);
				}
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// Same steps as the string overload, but the device is given as the monitor handle with
		/// 2042. A zero monitor is checked before the switch handle and returns 1227.
		/// </summary>
		unsafe virtual public int SetCallForward(int hMon, string unconditional, [MarshalAs(UnmanagedType.U1)] bool unconditionalSet, string busyExternal, [MarshalAs(UnmanagedType.U1)] bool busyExternalSet, string busyInternal, [MarshalAs(UnmanagedType.U1)] bool busyInternalSet, string naExternal, [MarshalAs(UnmanagedType.U1)] bool naExternalSet, string naInternal, [MarshalAs(UnmanagedType.U1)] bool naInternalSet)
		{
			try
			{
				int ret;
				if (hMon == 0)
					return 1227;
				if (m_hPBX == null)
					return 1225;
				if (null == unconditional)
					unconditional = "";
				if (null == busyExternal)
					busyExternal = "";
				if (null == busyInternal)
					busyInternal = "";
				if (null == naExternal)
					naExternal = "";
				if (null == naInternal)
					naInternal = "";
				int status =0;
				int fwUnconditional=0;
				int fwBusyExternal=0;
				int fwBusyInternal=0;
				int fwNaInternal=0;
				int fwNaExternal=0;

				if (unconditionalSet && unconditional.Length > 0)
					fwUnconditional = 1;
				if (busyExternalSet && busyExternal.Length > 0)
					fwBusyExternal = 1;
				if (busyInternalSet && busyInternal.Length > 0)
					fwBusyInternal = 1;
				if (naInternalSet && naInternal.Length > 0)
					fwNaInternal = 1;
				if (naExternalSet && naExternal.Length > 0)
					fwNaExternal = 1;
				IntPtr ip_unconditional = IntPtr.Zero;
				IntPtr ip_busyExternal = IntPtr.Zero;
				IntPtr ip_busyInternal = IntPtr.Zero;
				IntPtr ip_naExternal = IntPtr.Zero;
				IntPtr ip_naInternal = IntPtr.Zero;
				try
				{
					ip_unconditional = Marshal.StringToHGlobalAnsi(unconditional);
					ip_busyExternal = Marshal.StringToHGlobalAnsi(busyExternal);
					ip_busyInternal = Marshal.StringToHGlobalAnsi(busyInternal);
					ip_naExternal = Marshal.StringToHGlobalAnsi(naExternal);
					ip_naInternal = Marshal.StringToHGlobalAnsi(naInternal);
					if(!unconditionalSet)
					{
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2042, hMon, 2088, fwBusyExternal, (SByte *)ip_busyExternal.ToPointer(), 0);
						if (0 != status)
							return status;
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2042, hMon, 2089, fwBusyInternal, (SByte *)ip_busyInternal.ToPointer(), 0);
						if (0 != status)
							return status;
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2042, hMon, 2086, fwNaExternal, (SByte *)ip_naExternal.ToPointer(), 0);
						if (0 != status)
							return status;
						status = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2042, hMon, 2087, fwNaInternal, (SByte *)ip_naInternal.ToPointer(), 0);
						if (0 != status)
							return status;
					}
					ret = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2042, hMon, 2090, fwUnconditional, (SByte *)ip_unconditional.ToPointer(), 0);
				}
				finally
				{
					if (ip_unconditional != IntPtr.Zero) Marshal.FreeHGlobal(ip_unconditional);
					if (ip_busyExternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_busyExternal);
					if (ip_busyInternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_busyInternal);
					if (ip_naExternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_naExternal);
					if (ip_naInternal != IntPtr.Zero) Marshal.FreeHGlobal(ip_naInternal);
				}
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// bOn maps to status 1 or 0. The DN is checked before the handle, so an empty DN returns
		/// 1291 even without a handle.
		/// </summary>
		unsafe virtual public int SetDNDState(string dn, [MarshalAs(UnmanagedType.U1)] bool bOn)
		{
			try
			{
				if (dn == null)
					return 1291;
				if (dn.Length == 0)
					return 1291;
				if (m_hPBX == null)
					return 1225;
				int status;
				if (bOn)
					status = 1;
				else
					status = 0;
				IntPtr ip_dn = IntPtr.Zero;
				try
				{
					ip_dn = Marshal.StringToHGlobalAnsi(dn);
					return Module1.SXAlterDeviceFeature(2048, m_hPBX, 2029, (SByte *)ip_dn.ToPointer(), 2015, status, 0);
				}
				finally
				{
					if (ip_dn != IntPtr.Zero) Marshal.FreeHGlobal(ip_dn);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// Reads m_hPBX once into pbx, so a concurrent clear between the check and the call is not
		/// passed on.
		/// </summary>
		unsafe virtual public int SetDNDState(int mon, [MarshalAs(UnmanagedType.U1)] bool bOn)
		{
			try
			{
				IntPtr ip = new IntPtr(mon);
				if (ip == IntPtr.Zero)
					return 1227;
				uint *pbx = m_hPBX;
				if (pbx == null)
					return 1225;
				int status;
				if (bOn)
					status = 1;
				else
					status = 0;
				return Module1.SXAlterDeviceFeature(2048, pbx, 2042, mon, 2015, status, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}

		/// <summary>
		/// ret is preset to 1215, but every path either returns the native status or leaves through
		/// the catch.
		/// </summary>
		unsafe virtual public int SetAutoAnswerState(string dn, [MarshalAs(UnmanagedType.U1)] bool bOn)
		{
			try
			{
				if (dn == null)
					return 1291;
				if (dn.Length == 0)
					return 1291;
				if (m_hPBX == null)
					return 1225;
				int status;
				if (bOn)
					status = 1;
				else
					status = 0;
				int ret = 1215;
				IntPtr ip_dn = IntPtr.Zero;
				try
				{
					ip_dn = Marshal.StringToHGlobalAnsi(dn);
					ret = Module1.SXAlterDeviceFeature(2048, m_hPBX, 2029,  (SByte *)ip_dn.ToPointer(), 2004, status, 0);
					return ret;
				}
				finally
				{
					if (ip_dn != IntPtr.Zero) Marshal.FreeHGlobal(ip_dn);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		unsafe virtual public int SetAutoAnswerState(int mon, [MarshalAs(UnmanagedType.U1)] bool bOn)
		{
			try
			{
				IntPtr ip = new IntPtr(mon);
				if (ip == IntPtr.Zero)
					return 1227;
				uint *pbx = m_hPBX;
				if (pbx == null)
					return 1225;
				int status;
				if (bOn)
					status = 1;
				else
					status = 0;
				return Module1.SXAlterDeviceFeature(2048, pbx, 2042, mon, 2004, status, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
			}
		}
		
		/// <summary>
		/// Holds the instance lock. The code text is copied first; then a null or empty code sends
		/// state 0 and any other code sends 1.
		/// </summary>
		unsafe virtual public int SetACDState(int mon, string code)
		{
			try
			{
				Monitor.Enter(this);
				IntPtr ip = new IntPtr(mon);
				if (ip == IntPtr.Zero)
					return 1227;
				if (m_hPBX == null)
					return 1225;
				IntPtr ip_code = IntPtr.Zero;
				try
				{
					ip_code = Marshal.StringToHGlobalAnsi(code);
					int state;
					if (null == code || 0 == code.Length)
						state = 0;
					else
						state = 1;
					return Module1.SXAlterDeviceFeature(2048, m_hPBX, 2042, mon, 2031, state, (SByte *)ip_code.ToPointer(), 0);
				}
				finally
				{
					if (ip_code != IntPtr.Zero) Marshal.FreeHGlobal(ip_code);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		
		/// <summary>
		/// When busy is true, this sends 2003 with 1 and, only if that returns 0, a second call
		/// with 2114, 1 and reason; the first non-zero status is returned. When busy is false, it
		/// sends 2003 with 0 alone and reason is ignored.
		/// </summary>
		unsafe virtual public int SetACDMakeBusy(int mon, int reason, [MarshalAs(UnmanagedType.U1)] bool busy)
		{
			try
			{
				Monitor.Enter(this);
				IntPtr ip = new IntPtr(mon);
				if (ip == IntPtr.Zero)
					return 1227;
				uint *pbx = m_hPBX;
				if (pbx == null)
					return 1225;
				int ret;
				if (busy)
				{
					ret = Module1.SXAlterDeviceFeature(2048, pbx, 2042, mon, 2003, 1, 0);
					if (0 == ret)
						return Module1.SXAlterDeviceFeature(2048, m_hPBX, 2042, mon, 2114, 1, reason, 0);
					else
						return ret;
				}
				return Module1.SXAlterDeviceFeature(2048, pbx, 2042, mon, 2003, 0, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		
		/// <summary>
		/// Holds the instance lock, then sends 2005 with 0 for the monitor.
		/// </summary>
		unsafe virtual public int CancelWorkTimer(int mon)
		{
			try
			{
				Monitor.Enter(this);
				IntPtr ip = new IntPtr(mon);
				if (ip == IntPtr.Zero)
					return 1227;
				uint *pbx = m_hPBX;
				if (pbx == null)
					return 1225;
				return Module1.SXAlterDeviceFeature(2048, pbx, 2042, mon, 2005, 0, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		
		/// <summary>
		/// Holds the instance lock. Unlike the other ACD methods, it calls SXListenCall with the
		/// superDN text instead of SXAlterDeviceFeature.
		/// </summary>
		unsafe virtual public int ACDGetHelp(int mon, string superDN)
		{
			try
			{
				Monitor.Enter(this);
				IntPtr ip = new IntPtr(mon);
				if (ip == IntPtr.Zero)
					return 1227;
				if (m_hPBX == null)
					return 1225;
				IntPtr ip_superDN = IntPtr.Zero;
				try
				{
					ip_superDN = Marshal.StringToHGlobalAnsi(superDN);
					return Module1.SXListenCall(2042, mon, 2029, (SByte *)ip_superDN.ToPointer(), 0);
				}
				finally
				{
					if (ip_superDN != IntPtr.Zero) Marshal.FreeHGlobal(ip_superDN);
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		#endregion
		#endregion
		
		#region Internal functions

		/// <summary>
		/// Body of the thread started by _AutoReconnect. If AquireLockNoWait returns false, the
		/// thread ends at once. Otherwise Signal is called after the state test, whether or not the
		/// loop ran.
		/// </summary>
		unsafe private void reconnectThread()
		{
			if (m_reconnectLock.AquireLockNoWait())
			{
				if (m_state == STATE_DISCONNECTED)
				{
					// A fresh queue replaces m_sq before retrying. m_state becomes
					// STATE_RECONNECTING so that a later thread that gets the lock skips the loop.
					m_sq = new SharedQueue();
					m_state = STATE_RECONNECTING;
					int ret;
					do
					{
						// Waits 180000 ms (three minutes) before every attempt, including the
						// first, so a reconnect takes at least that long. There is no attempt
						// limit; the loop ends only when OpenPBX2 returns 0.
						Thread.Sleep(180000);
					#pragma warning disable 612, 618
						ret = OpenPBX2(m_nsPBXIP, m_bestAdapterFinder);
					#pragma warning restore 612, 618
					} while (0 != ret);
					
					// Copies the delegate before the check, as Reconnect does; m_state is not
					// changed in this method after success.
					__Delegate_Reconnected t = m_reconnected;
					if (t != null)
					{
						t();
					}
				}
				m_reconnectLock.Signal();
			}
		}
		#endregion

		#region Event handling

		public delegate void __Delegate_Disconnected();

		/// <summary>
		/// The add and remove accessors combine handlers into, and remove them from, the backing
		/// field with += and -=.
		/// </summary>
		public event __Delegate_Disconnected Disconnected
		{
			add
			{
				m_disconnected += value;
			}
			remove
			{
				m_disconnected -= value;
			}
		}

		/// <summary>
		/// The raise methods copy the backing delegate and invoke it only when it is non-null;
		/// SpecialName marks them as raise accessors.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_Disconnected()
		{
			var d = m_disconnected;
			d?.Invoke();
		}

		public delegate void __Delegate_Reconnected();

		public event __Delegate_Reconnected Reconnected
		{
			add
			{
				m_reconnected += value;
			}
			remove
			{
				m_reconnected -= value;
			}
		}


		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_Reconnected()
		{
      var d = m_reconnected;
      d?.Invoke();
    }
    #endregion

    /// <summary>
    /// Suppresses finalization and then calls Finalize directly, so the cleanup runs now and not a
    /// second time from the finalizer thread.
    /// </summary>
    public void ReleaseResources()
		{
			GC.SuppressFinalize(this);
			Finalize();
		}
	}
}
