// Stand-in for the native MiTAI phone-system library that MiTaiClassLib calls through the
// global functions of Module1 (SX*): a small switch in this process. Every directory number made
// of digits is a single-line voice set. The switch places, rings, answers, holds, transfers,
// conferences and clears calls between those sets, keeps their features (do not disturb, auto
// answer, forwarding, ACD agent state, message waiting from its voice mail), routes calls to an ACD
// group to a free logged-in agent, lets a set (the softphone) register as its number, go off hook
// and on hook and tells it when its voice path opens and closes, and reports each change as an SXEvent to the callback given to
// SXInitialize, on its own thread, for every monitor open on a device the change touches (feature
// changes only to the monitors asked for features), each party told its own view of the call.
// Arguments come as tag/value lists ending in 0, as the callers write them; strings are ANSI
// (sbyte*). Strings it hands back belong to the library and stay valid for the process.
//
// Tags the callers use: 2048 PBX handle, 2042 monitor, 2029 directory number, 2030 account code,
// 2023 call id, 2047 digits, 2015 do not disturb, 2004 auto answer, 2003 make busy, 2114 make busy
// reason, 2016 message waiting, 2005 work timer, 2031 ACD agent login, 2086..2090 set forwarding, 2092..2096 read
// forwarding; text tables 2012 errors, 2017 causes, 2018 states.
// Tags of the open, monitor and query calls: 2001 PBX address, 2002 local adapter address,
// 2006 event callback, 2007 trace, 2008 prime number of a key line, 2009 trunk, 2010 group member,
// 2011 ACD group, 2016 message waiting, 2019 device type, 2020 number of members, 2044 the new
// monitor handle (out).
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

public static unsafe class Module1
{
	private const int Ok = 0;
	private const int ErrGeneral = 1215;
	private const int ErrNoPbx = 1225;
	private const int ErrBadMonitor = 1227;
	private const int ErrBadArgument = 1279;
	private const int ErrBadNumber = 1291;

	private const int EvCleared = 3001, EvConferenced = 3002, EvDelivered = 3003,
		EvEstablished = 3005, EvFailed = 3006, EvHeld = 3007, EvOriginated = 3008, EvReceived = 3010,
		EvRetrieved = 3011, EvTransferred = 3012, EvDeviceDropped = 3013, EvMonitorSet = 3016,
		EvWorkTimerExpired = 3018, EvAccountCodeSet = 3022, EvRemotePartyUpdate = 3025, EvFeature = 3027,
		EvAcdAgent = 3028, EvForward = 3029;
	// the holding device is told it holds, the other parties that they are held; a retrieve likewise
	private const ushort CauseHoldsCall = 133, CauseHeldByOther = 513, CauseRetrievesCall = 229, CauseUnheldByOther = 507;
	private const int StDelivered = 1, StEstablished = 2, StFailed = 4, StHeld = 5, StIdle = 6,
		StOriginated = 7, StReceived = 10, StFeatureOff = 12, StFeatureOn = 13;

	private class Device
	{
		public string DN;
		public bool Dnd, AutoAnswer, MessageWaiting, MakeBusy, AcdGroup;
		public int MakeBusyReason;
		public string AcdAgent = "";
		public Hashtable Forward = new Hashtable();	// set tag 2086..2090 -> destination
		public ArrayList Monitors = new ArrayList();
		public ArrayList Waiting = new ArrayList();	// {call, connection} camped on, {null, device} waiting for a call back
		public Action<string> Set;	// the registered set, told "MEDIA OPEN" / "MEDIA CLOSE"
		public bool MediaOpen;
	}

	private class Connection
	{
		public Device Device;
		public int State;
	}

	private class Call
	{
		public uint ID;
		public string Calling = "", Called = "", OriginalDest = "", Digits = "", AccountCode = "", AcdGroup = "";
		public ArrayList Connections = new ArrayList();
	}

	private class Switch
	{
		public Hashtable Devices = new Hashtable();
		public ArrayList Calls = new ArrayList();
	}

	private class Mon
	{
		public int Handle;
		public IntPtr Pbx;
		public Device Device;
		public bool Features;
	}

	private static readonly object sync = new object();
	private static readonly Hashtable switches = new Hashtable();	// PBX address -> Switch
	private static readonly Hashtable pbxSwitch = new Hashtable();	// PBX handle -> Switch
	private static readonly Hashtable monitors = new Hashtable();	// monitor handle -> Mon
	private static readonly Hashtable strings = new Hashtable();
	private static readonly Queue pending = new Queue();
	private static SXEventCallback callback;
	private static bool trace;
	private static Thread dispatcher;
	private static int nextMonitor = 1000;
	private static uint nextCall = 1;

	#region Library

	public static int SXInitialize(int t1, SXEventCallback cb, int t2, int traceOn, int end)
	{
		lock (sync)
		{
			callback = cb;
			trace = traceOn != 0;
			if (dispatcher == null)
			{
				dispatcher = new Thread(Dispatch);
				dispatcher.IsBackground = true;
				dispatcher.Name = "MiTAI stand-in events";
				dispatcher.Start();
			}
			return Ok;
		}
	}

	public static int SXShutdown(int end)
	{
		lock (sync)
		{
			foreach (IntPtr h in new ArrayList(pbxSwitch.Keys))
				Close(h);
			callback = null;
			dispatcher = null;
			Monitor.PulseAll(sync);
			return Ok;
		}
	}

	public static sbyte* SXVersion()
	{
		return Str("MiTAI stand-in 1.0");
	}

	public static sbyte* SXGetText(int table, int code, int end)
	{
		string text;
		switch (table)
		{
			case 2012:
				switch (code)
				{
					case Ok: text = "Success"; break;
					case ErrGeneral: text = "The operation failed"; break;
					case ErrNoPbx: text = "Not connected to the PBX"; break;
					case ErrBadMonitor: text = "Invalid monitor"; break;
					case ErrBadArgument: text = "Invalid argument or no call in a state that allows it"; break;
					case ErrBadNumber: text = "Invalid directory number"; break;
					default: text = "Error " + code; break;
				}
				break;
			case 2018:
				string[] states = { "Nil", "Delivered", "Established", "", "Failed", "Held", "Idle", "Originated",
					"Out of service", "Queued", "Received", "Unavailable", "Feature disabled", "Feature enabled", "Extension in use" };
				text = code >= 0 && code < states.Length && states[code].Length > 0 ? states[code] : "State " + code;
				break;
			default:
				text = "Cause " + code;
				break;
		}
		return Str(text);
	}

	public static int SXOpenPBX(int t1, sbyte* ip, int t2, sbyte* adapter, int t3, uint** phPbx, int end)
	{
		string address = Text(ip);
		if (address.Length == 0)
			return ErrBadArgument;
		lock (sync)
		{
			Switch sw = switches[address] as Switch;
			if (sw == null)
				switches[address] = sw = new Switch();
			uint* h = (uint*)Marshal.AllocHGlobal(sizeof(uint)).ToPointer();
			*h = (uint)pbxSwitch.Count + 1;
			pbxSwitch[new IntPtr(h)] = sw;
			*phPbx = h;
			return Ok;
		}
	}

	public static int SXClosePBX(int t1, uint* pbx, int end)
	{
		lock (sync)
		{
			if (!pbxSwitch.ContainsKey(new IntPtr(pbx)))
				return ErrNoPbx;
			Close(new IntPtr(pbx));
			return Ok;
		}
	}

	private static void Close(IntPtr h)
	{
		foreach (Mon m in new ArrayList(monitors.Values))
			if (m.Pbx == h)
				StopMon(m);
		pbxSwitch.Remove(h);
		Marshal.FreeHGlobal(h);
	}

	#endregion

	#region Monitors

	public static int SXMonitorDevice(int t1, uint* pbx, int t2, sbyte* dn, int t3, uint* hMon, int end)
	{
		return AddMonitor(pbx, Text(dn), hMon);
	}

	/// <summary>A number monitored as an ACD group rings its agents from then on.</summary>
	public static int SXMonitorDevice(int t1, uint* pbx, int t2, sbyte* dn, int t3, int acdGroup, int t4, uint* hMon, int end)
	{
		int ret = AddMonitor(pbx, Text(dn), hMon);
		if (ret == Ok)
			lock (sync)
				((Mon)monitors[(int)*hMon]).Device.AcdGroup = acdGroup != 0;
		return ret;
	}

	public static int SXMonitorDevice(int t1, uint* pbx, int t2, sbyte* keylineDN, int t3, sbyte* primeDN, int t4, uint* hMon, int end)
	{
		return AddMonitor(pbx, Text(keylineDN), hMon);
	}

	/// <summary>The switch has no trunks.</summary>
	public static int SXMonitorDevice(int t1, uint* pbx, int t2, int trunk, int t3, uint* hMon, int end)
	{
		return ErrBadNumber;
	}

	/// <summary>Every device is a single-line set, so no group has members to monitor.</summary>
	public static int SXMonitorDevice(int t1, uint* pbx, int t2, int groupMonitor, int t3, int member, int t4, uint* hMon, int end)
	{
		return ErrBadNumber;
	}

	private static int AddMonitor(uint* pbx, string dn, uint* hMon)
	{
		lock (sync)
		{
			Switch sw = pbxSwitch[new IntPtr(pbx)] as Switch;
			if (sw == null)
				return ErrNoPbx;
			Device d = GetDevice(sw, dn);
			if (d == null)
				return ErrBadNumber;
			Mon m = new Mon();
			m.Handle = nextMonitor++;
			m.Pbx = new IntPtr(pbx);
			m.Device = d;
			monitors[m.Handle] = m;
			d.Monitors.Add(m);
			*hMon = (uint)m.Handle;
			SXEvent ev = NewEvent(m, EvMonitorSet, d.MakeBusy ? StFeatureOn : StIdle, 0);
			Connection c = FindConnection(sw, d, -1);
			if (c != null)
				ev.State = c.State;
			Post(m, ev);
			return Ok;
		}
	}

	public static int SXMonitorDeviceFeatures(int t1, int hMon, int t2, uint* pbx, int end)
	{
		lock (sync)
		{
			Mon m = monitors[hMon] as Mon;
			if (m == null)
				return ErrBadMonitor;
			m.Features = true;
			return Ok;
		}
	}

	public static int SXStopMonitorDeviceFeatures(int hMon, int end)
	{
		lock (sync)
		{
			Mon m = monitors[hMon] as Mon;
			if (m == null)
				return ErrBadMonitor;
			m.Features = false;
			return Ok;
		}
	}

	public static int SXStopMonitor(int hMon, int end)
	{
		lock (sync)
		{
			Mon m = monitors[hMon] as Mon;
			if (m == null)
				return ErrBadMonitor;
			StopMon(m);
			return Ok;
		}
	}

	private static void StopMon(Mon m)
	{
		monitors.Remove(m.Handle);
		m.Device.Monitors.Remove(m);
	}

	/// <summary>Number of members of a multicall group; a voice set is no group.</summary>
	public static int SX_IsMultiCallGroup(int hMon)
	{
		lock (sync)
		{
			if (!monitors.ContainsKey(hMon))
				throw new ArgumentException("invalid monitor");
			return 0;
		}
	}

	public static int SX_DeviceType(int hMon)
	{
		lock (sync)
		{
			if (!monitors.ContainsKey(hMon))
				throw new ArgumentException("invalid monitor");
			return 9212;
		}
	}

	#endregion

	#region Call control

	public static int SXMakeCall(int t1, uint* pbx, int t2, int hMon, int t3, sbyte* dest, int end)
	{
		return MakeCall(hMon, Text(dest), "", 0);
	}

	public static int SXMakeCall(int t1, uint* pbx, int t2, int hMon, int t3, sbyte* dest, int t4, sbyte* accountCode, int end)
	{
		return MakeCall(hMon, Text(dest), Text(accountCode), 0);
	}

	private static int MakeCall(int hMon, string dest, string accountCode, ushort cause)
	{
		lock (sync)
		{
			Mon m = monitors[hMon] as Mon;
			if (m == null)
				return ErrBadMonitor;
			Switch sw = (Switch)pbxSwitch[m.Pbx];
			if (ActiveConnection(sw, m.Device) != null)
				return ErrBadArgument;
			Device to = GetDevice(sw, dest);
			if (to == null)
				return ErrBadNumber;
			Call call = new Call();
			call.ID = nextCall++;
			call.Calling = m.Device.DN;
			call.Called = dest;
			call.Digits = dest;
			call.AccountCode = accountCode;
			sw.Calls.Add(call);
			Connection from = AddConnection(call, m.Device, StOriginated);
			Notify(sw, call, EvOriginated, cause == 0 ? (ushort)197 : cause, null);
			Deliver(sw, call, from, to);
			return Ok;
		}
	}

	/// <summary>
	/// Rings the destination (or where it forwards to); fails the call when it is busy or set to
	/// do not disturb, and answers at once when it answers automatically.
	/// </summary>
	private static void Deliver(Switch sw, Call call, Connection from, Device to)
	{
		Device agent = null;
		if (to.AcdGroup)
		{
			// an ACD group rings a logged-in agent who is free and not made busy; with none, it is busy
			foreach (Device d in sw.Devices.Values)
				if (agent == null && d.AcdAgent.Length > 0 && !d.MakeBusy && !d.Dnd && FindConnection(sw, d, -1) == null)
					agent = d;
			if (agent != null)
			{
				call.OriginalDest = call.AcdGroup = to.DN;
				to = agent;
			}
		}
		bool busy = (to.AcdGroup && agent == null) || to == from.Device || FindConnection(sw, to, -1) != null;
		string forward = (string)to.Forward[2090];
		if (forward == null && busy)
			forward = (string)to.Forward[2089];
		Device target = forward != null ? GetDevice(sw, forward) : null;
		if (target != null && target != from.Device && FindConnection(sw, target, -1) == null)
		{
			call.OriginalDest = to.DN;
			to = target;
			busy = false;
		}
		if (busy || to.Dnd || to.MakeBusy)
		{
			from.State = StFailed;
			Notify(sw, call, EvFailed, busy ? (ushort)100 : (ushort)104, null);
			call.Called = to.DN;
			return;
		}
		call.Called = to.DN;
		from.State = from.State == StEstablished ? StEstablished : StDelivered;
		AddConnection(call, to, StReceived);
		Notify(sw, call, EvDelivered, 197, null);
		if (to.AutoAnswer)
			Answer(sw, call, to);
	}

	public static int SXAnswerCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StReceived, out sw);
			if (c == null)
				return ErrBadArgument;
			Answer(sw, CallOf(sw, c), c.Device);
			return Ok;
		}
	}

	private static void Answer(Switch sw, Call call, Device d)
	{
		foreach (Connection c in call.Connections)
			if (c.Device == d || c.State == StDelivered)
				c.State = StEstablished;
		Notify(sw, call, EvEstablished, 73, null);
	}

	public static int SXClearCall(int t1, uint* pbx, int t2, int hMon, int end)
	{
		return Clear(hMon, 0);
	}

	public static int SXClearCall(int t1, uint* pbx, int t2, int hMon, int t3, uint callID, int end)
	{
		return Clear(hMon, callID);
	}

	private static int Clear(int hMon, uint callID)
	{
		lock (sync)
		{
			Mon m = monitors[hMon] as Mon;
			if (m == null)
				return ErrBadMonitor;
			Switch sw = (Switch)pbxSwitch[m.Pbx];
			Connection c = null;
			foreach (Call call in sw.Calls)
				foreach (Connection x in call.Connections)
					if (x.Device == m.Device && (callID == 0 ? c == null || x.State != StHeld : call.ID == callID))
						c = x;
			if (c == null)
				return ErrBadArgument;
			Drop(sw, CallOf(sw, c), c);
			return Ok;
		}
	}

	/// <summary>
	/// Takes one device out of a call; a call left with one party ends for both.
	/// </summary>
	private static void Drop(Switch sw, Call call, Connection c)
	{
		if (call.Connections.Count <= 2)
		{
			foreach (Connection x in call.Connections)
				x.State = StIdle;
			Notify(sw, call, EvCleared, 262, null);
			sw.Calls.Remove(call);
			foreach (Connection x in call.Connections)
				Freed(sw, x.Device);
			return;
		}
		call.Connections.Remove(c);
		c.State = StIdle;
		SXEvent template = new SXEvent();
		template.DroppedDevice = c.Device.DN;
		Notify(sw, call, EvDeviceDropped, 253, template);
		NotifyDevice(sw, call, c, EvCleared, 262, template);
		Freed(sw, c.Device);
	}

	/// <summary>
	/// When a device has no call left, a caller camped on it is rung, and one waiting for a call
	/// back is called.
	/// </summary>
	private static void Freed(Switch sw, Device d)
	{
		if (FindConnection(sw, d, -1) != null || d.Waiting.Count == 0)
			return;
		object[] w = (object[])d.Waiting[0];
		d.Waiting.RemoveAt(0);
		Call call = w[0] as Call;
		if (call != null && sw.Calls.Contains(call))
		{
			Deliver(sw, call, (Connection)w[1], d);
		}
		else if (call == null)
		{
			Device waiter = (Device)w[1];
			if (ActiveConnection(sw, waiter) == null && waiter.Monitors.Count > 0)
				MakeCall(((Mon)waiter.Monitors[0]).Handle, d.DN, "", 181);
		}
	}

	public static int SXHoldCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StEstablished, out sw);
			if (c == null)
				return ErrBadArgument;
			Hold(sw, c, 137);
			return Ok;
		}
	}

	private static void Hold(Switch sw, Connection c, ushort cause)
	{
		c.State = StHeld;
		Call call = CallOf(sw, c);
		foreach (Connection x in call.Connections)
			NotifyDevice(sw, call, x, EvHeld, x == c ? CauseHoldsCall : CauseHeldByOther, null);
	}

	public static int SXRetrieveCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StHeld, out sw);
			if (c == null || ActiveConnection(sw, c.Device) != null)
				return ErrBadArgument;
			Retrieve(sw, c, 229);
			return Ok;
		}
	}

	private static void Retrieve(Switch sw, Connection c, ushort cause)
	{
		c.State = StEstablished;
		Call call = CallOf(sw, c);
		foreach (Connection x in call.Connections)
			NotifyDevice(sw, call, x, EvRetrieved, x == c ? CauseRetrievesCall : CauseUnheldByOther, null);
	}

	public static int SXConsultationCall(int t1, int hMon, int t2, sbyte* dest, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StEstablished, out sw);
			if (c == null)
				return ErrBadArgument;
			if (GetDevice(sw, Text(dest)) == null)
				return ErrBadNumber;
			Hold(sw, c, 133);
			// the consultation call is originated while the first call is parked (cause 518)
			return MakeCall(hMon, Text(dest), "", 518);
		}
	}

	/// <summary>
	/// The device leaves; the parties of its consultation call join its held call.
	/// </summary>
	public static int SXTransferCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection held = Conn(hMon, StHeld, out sw);
			Connection active = held == null ? null : ActiveConnection(sw, held.Device);
			if (active == null)
				return ErrBadArgument;
			Call target = CallOf(sw, held), consult = CallOf(sw, active);
			consult.Connections.Remove(active);
			target.Connections.Remove(held);
			// parties of the held call hear ringing while the consulted device still rings
			foreach (Connection x in target.Connections)
				if (x.State == StEstablished && consult.Connections.Count > 0 && ((Connection)consult.Connections[0]).State == StReceived)
					x.State = StDelivered;
			foreach (Connection x in consult.Connections)
				target.Connections.Add(x);
			sw.Calls.Remove(consult);
			SXEvent template = new SXEvent();
			template.TransferringDevice = held.Device.DN;
			held.State = active.State = StIdle;
			// the transferring device leaves; the held parties are put through to (or hear the ringing
			// of) the consulted parties, who are told who they now talk to
			NotifyDevice(sw, target, held, EvTransferred, 97, template);
			foreach (Connection x in target.Connections)
			{
				if (consult.Connections.Contains(x))
					NotifyDevice(sw, target, x, EvRemotePartyUpdate, 97, template);
				else
					NotifyDevice(sw, target, x, x.State == StDelivered ? EvDelivered : EvEstablished, 97, template);
			}
			Freed(sw, held.Device);
			return Ok;
		}
	}

	/// <summary>The held call and the active call become one call of all their parties.</summary>
	public static int SXConferenceCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection held = Conn(hMon, StHeld, out sw);
			Connection active = held == null ? null : ActiveConnection(sw, held.Device);
			if (active == null || active.State != StEstablished)
				return ErrBadArgument;
			Call target = CallOf(sw, held), consult = CallOf(sw, active);
			consult.Connections.Remove(active);
			foreach (Connection x in consult.Connections)
				target.Connections.Add(x);
			sw.Calls.Remove(consult);
			held.State = StEstablished;
			// every party, the held ones too, is retrieved into the conference (cause 437)
			Notify(sw, target, EvConferenced, 437, null);
			return Ok;
		}
	}

	/// <summary>The device talks to the party who joined its conference last; the others wait on hold.</summary>
	public static int SXSplitConferenceCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StEstablished, out sw);
			Call conf = c == null ? null : CallOf(sw, c);
			if (conf == null || conf.Connections.Count < 3)
				return ErrBadArgument;
			Connection party = (Connection)conf.Connections[conf.Connections.Count - 1];
			if (party == c)
				party = (Connection)conf.Connections[conf.Connections.Count - 2];
			conf.Connections.Remove(party);
			Call split = new Call();
			split.ID = nextCall++;
			split.Calling = c.Device.DN;
			split.Called = party.Device.DN;
			sw.Calls.Add(split);
			c.State = StHeld;
			Notify(sw, conf, EvHeld, 86, null);
			AddConnection(split, c.Device, StEstablished);
			split.Connections.Add(party);
			Notify(sw, split, EvEstablished, 81, null);
			return Ok;
		}
	}

	public static int SXAlternateCall(int t1, int hMon, int end)
	{
		return Swap(hMon);
	}

	public static int SXTradeCall(int t1, int hMon, int end)
	{
		return Swap(hMon);
	}

	private static int Swap(int hMon)
	{
		lock (sync)
		{
			Switch sw;
			Connection held = Conn(hMon, StHeld, out sw);
			Connection active = held == null ? null : ActiveConnection(sw, held.Device);
			if (active == null || active.State != StEstablished)
				return ErrBadArgument;
			Hold(sw, active, 226);
			Retrieve(sw, held, 226);
			return Ok;
		}
	}

	public static int SXCancelConsCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection held = Conn(hMon, StHeld, out sw);
			Connection active = held == null ? null : ActiveConnection(sw, held.Device);
			if (active == null)
				return ErrBadArgument;
			Drop(sw, CallOf(sw, active), active);
			Retrieve(sw, held, 229);
			return Ok;
		}
	}

	public static int SXRedirectCall(int t1, int hMon, int t2, sbyte* dest, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StReceived, out sw);
			if (c == null)
				return ErrBadArgument;
			Device to = GetDevice(sw, Text(dest));
			if (to == null)
				return ErrBadNumber;
			Call call = CallOf(sw, c);
			c.State = StIdle;
			NotifyDevice(sw, call, c, EvCleared, 52, null);
			call.Connections.Remove(c);
			call.OriginalDest = c.Device.DN;
			Deliver(sw, call, (Connection)call.Connections[0], to);
			return Ok;
		}
	}

	/// <summary>A caller who met a busy device waits; the call rings there when it is free.</summary>
	public static int SXCamponCall(int t1, int hMon, int end)
	{
		return Wait(hMon, true);
	}

	/// <summary>The switch calls the busy device for the caller once it is free.</summary>
	public static int SXSetCallMeBack(int t1, int hMon, int end)
	{
		return Wait(hMon, false);
	}

	private static int Wait(int hMon, bool campOn)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StFailed, out sw);
			if (c == null)
				return ErrBadArgument;
			Call call = CallOf(sw, c);
			Device busy = GetDevice(sw, call.Called);
			if (campOn)
			{
				c.State = StDelivered;
				busy.Waiting.Add(new object[] { call, c });
				Notify(sw, call, EvDelivered, 164, null);
			}
			else
			{
				busy.Waiting.Add(new object[] { null, c.Device });
				Drop(sw, call, c);
			}
			Freed(sw, busy);
			return Ok;
		}
	}

	/// <summary>A caller who met a busy device joins the call that device is on.</summary>
	public static int SXIntrudeCall(int t1, int hMon, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StFailed, out sw);
			if (c == null)
				return ErrBadArgument;
			Call failed = CallOf(sw, c);
			Connection busy = ActiveConnection(sw, GetDevice(sw, failed.Called));
			if (busy == null || busy.State != StEstablished)
				return ErrBadArgument;
			sw.Calls.Remove(failed);
			Call call = CallOf(sw, busy);
			c.State = StEstablished;
			call.Connections.Add(c);
			Notify(sw, call, EvConferenced, 500, null);
			return Ok;
		}
	}

	/// <summary>A supervisor is rung into the agent's call.</summary>
	public static int SXListenCall(int t1, int hMon, int t2, sbyte* superDN, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StEstablished, out sw);
			if (c == null)
				return ErrBadArgument;
			Device super = GetDevice(sw, Text(superDN));
			if (super == null)
				return ErrBadNumber;
			if (FindConnection(sw, super, -1) != null || super.Dnd)
				return ErrBadArgument;
			Call call = CallOf(sw, c);
			AddConnection(call, super, StReceived);
			Notify(sw, call, EvDelivered, 282, null);
			if (super.AutoAnswer)
				Answer(sw, call, super);
			return Ok;
		}
	}

	public static int SXOutpulseDigits(int t1, int hMon, int t2, sbyte* digits, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StEstablished, out sw);
			if (c == null)
				return ErrBadArgument;
			CallOf(sw, c).Digits += Text(digits);
			return Ok;
		}
	}

	public static int SXSetAccountCode(int t1, int hMon, int t2, sbyte* accountCode, int end)
	{
		lock (sync)
		{
			Switch sw;
			Connection c = Conn(hMon, StEstablished, out sw);
			if (c == null)
				return ErrBadArgument;
			Call call = CallOf(sw, c);
			call.AccountCode = Text(accountCode);
			NotifyDevice(sw, call, c, EvAccountCodeSet, 394, null);
			return Ok;
		}
	}

	#endregion

	#region Features

	public static int SXAlterDeviceFeature(int t1, uint* pbx, int t2, sbyte* dn, int feature, int on, sbyte* dest, int end)
	{
		return Alter(pbx, 0, Text(dn), feature, on, Text(dest));
	}

	public static int SXAlterDeviceFeature(int t1, uint* pbx, int t2, int hMon, int feature, int on, sbyte* dest, int end)
	{
		return Alter(pbx, hMon, null, feature, on, Text(dest));
	}

	public static int SXAlterDeviceFeature(int t1, uint* pbx, int t2, sbyte* dn, int feature, int on, int end)
	{
		return Alter(pbx, 0, Text(dn), feature, on, null);
	}

	public static int SXAlterDeviceFeature(int t1, uint* pbx, int t2, int hMon, int feature, int on, int end)
	{
		return Alter(pbx, hMon, null, feature, on, null);
	}

	public static int SXAlterDeviceFeature(int t1, uint* pbx, int t2, int hMon, int feature, int on, int reason, int end)
	{
		return Alter(pbx, hMon, null, feature, on, reason.ToString());
	}

	private static int Alter(uint* pbx, int hMon, string dn, int feature, int on, string value)
	{
		lock (sync)
		{
			Switch sw;
			Device d = Target(pbx, hMon, dn, out sw);
			if (d == null)
				return hMon != 0 ? ErrBadMonitor : sw == null ? ErrNoPbx : ErrBadNumber;
			int type = EvFeature, eventFeature;
			switch (feature)
			{
				case 2015: d.Dnd = on != 0; eventFeature = 1001; break;
				case 2004: d.AutoAnswer = on != 0; eventFeature = 1000; break;
				case 2016: d.MessageWaiting = on != 0; eventFeature = 1002; break;
				case 2003: d.MakeBusy = on != 0; eventFeature = 1004; break;
				case 2114: d.MakeBusyReason = int.Parse(value); return Ok;
				case 2031: d.AcdAgent = on != 0 ? value : ""; eventFeature = 1100; type = EvAcdAgent; break;
				case 2005: type = EvWorkTimerExpired; eventFeature = 0; break;
				case 2086: case 2087: case 2088: case 2089: case 2090:
					if (on != 0 && GetDevice(sw, value) == null)
						return ErrBadNumber;
					if (on != 0)
						d.Forward[feature] = value;
					else
						d.Forward.Remove(feature);
					// 2090 always, 2088 busy external, 2089 busy internal, 2087 no answer internal, 2086 no answer external
					eventFeature = new int[] { 1204, 1203, 1201, 1202, 1200 }[feature - 2086];
					type = EvForward;
					break;
				default:
					return ErrBadArgument;
			}
			foreach (Mon m in d.Monitors)
			{
				if (!m.Features)
					continue;
				SXEvent ev = NewEvent(m, type, on != 0 ? StFeatureOn : StFeatureOff, 0);
				ev.Feature = eventFeature;
				Post(m, ev);
			}
			return Ok;
		}
	}

	/// <summary>
	/// The phone system's voice mail: a message left for the number (on) or its last message heard
	/// (off) turns its message waiting on or off, as tag 2016 does.
	/// </summary>
	public static int SXDepositMessage(string pbxAddress, string dn, bool on)
	{
		lock (sync)
		{
			foreach (DictionaryEntry entry in pbxSwitch)
				if (entry.Value == switches[pbxAddress])
					return Alter((uint*)((IntPtr)entry.Key).ToPointer(), 0, dn, 2016, on ? 1 : 0, null);
			return ErrNoPbx;
		}
	}

	/// <summary>
	/// A set registers as its number (a null set deregisters it); from then on it is told when the
	/// number's voice path opens (it talks on a call) and closes.
	/// </summary>
	public static int SXRegisterSet(string pbxAddress, string dn, Action<string> set)
	{
		lock (sync)
		{
			Switch sw;
			Device d = NumberAt(pbxAddress, dn, out sw);
			if (d == null)
				return sw == null ? ErrNoPbx : ErrBadNumber;
			d.Set = set;
			d.MediaOpen = false;
			return Ok;
		}
	}

	/// <summary>The set goes off hook (answers the call ringing it) or on hook (leaves its call).</summary>
	public static int SXSetHook(string pbxAddress, string dn, bool offHook)
	{
		lock (sync)
		{
			Switch sw;
			Device d = NumberAt(pbxAddress, dn, out sw);
			Connection c = d == null ? null : offHook ? FindConnection(sw, d, StReceived) : ActiveConnection(sw, d);
			if (c == null)
				return ErrBadArgument;
			if (offHook)
				Answer(sw, CallOf(sw, c), d);
			else
				Drop(sw, CallOf(sw, c), c);
			return Ok;
		}
	}

	/// <summary>Digits the set keys on its call, as SXOutpulseDigits.</summary>
	public static int SXSetDigits(string pbxAddress, string dn, string digits)
	{
		lock (sync)
		{
			Switch sw;
			Device d = NumberAt(pbxAddress, dn, out sw);
			Connection c = d == null ? null : FindConnection(sw, d, StEstablished);
			if (c == null)
				return ErrBadArgument;
			CallOf(sw, c).Digits += digits;
			return Ok;
		}
	}

	public static int SXQueryDeviceFeature(int t1, uint* pbx, int t2, int hMon, int feature, int* value, int end)
	{
		return Query(pbx, hMon, null, feature, value, null);
	}

	public static int SXQueryDeviceFeature(int t1, uint* pbx, int t2, sbyte* dn, int feature, int* value, int end)
	{
		return Query(pbx, 0, Text(dn), feature, value, null);
	}

	public static int SXQueryDeviceFeature(int t1, uint* pbx, int t2, int hMon, int feature, int* value, sbyte** text, int end)
	{
		return Query(pbx, hMon, null, feature, value, text);
	}

	public static int SXQueryDeviceFeature(int t1, uint* pbx, int t2, sbyte* dn, int feature, int* value, sbyte** text, int end)
	{
		return Query(pbx, 0, Text(dn), feature, value, text);
	}

	public static int SXQueryDeviceFeature(int t1, uint* pbx, int t2, sbyte* dn, int f1, int* value1, int f2, int* value2, int end)
	{
		int ret = Query(pbx, 0, Text(dn), f1, value1, null);
		return ret != Ok ? ret : Query(pbx, 0, Text(dn), f2, value2, null);
	}

	private static int Query(uint* pbx, int hMon, string dn, int feature, int* value, sbyte** text)
	{
		lock (sync)
		{
			Switch sw;
			Device d = Target(pbx, hMon, dn, out sw);
			if (d == null)
				return hMon != 0 ? ErrBadMonitor : sw == null ? ErrNoPbx : ErrBadNumber;
			string s = "";
			switch (feature)
			{
				case 2015: *value = d.Dnd ? 1 : 0; break;
				case 2004: *value = d.AutoAnswer ? 1 : 0; break;
				case 2016: *value = d.MessageWaiting ? 1 : 0; break;
				case 2003: *value = d.MakeBusy ? 1 : 0; break;
				case 2031: s = d.AcdAgent; *value = s.Length > 0 ? 1 : 0; break;
				case 2019: *value = 9212; break;
				case 2020: *value = 1; break;
				case 2092: case 2093: case 2094: case 2095: case 2096:
					// the read tags follow the set tags in the same order, six apart
					s = (string)d.Forward[feature - 6];
					*value = s != null ? 1 : 0;
					s = s ?? "";
					break;
				default:
					return ErrBadArgument;
			}
			if (text != null)
				*text = Str(s);
			return Ok;
		}
	}

	#endregion

	#region Standard library cells

	/// <summary>Copies a cell; the cells the callers pass are one-byte structs.</summary>
	public static void ma(void* to, void* from)
	{
		*(byte*)to = *(byte*)from;
	}

	/// <summary>Moves a cell; the cells the callers pass are one-byte structs.</summary>
	public static void mb(void* to, void* from)
	{
		*(byte*)to = *(byte*)from;
	}

	#endregion

	#region Switch helpers

	private static Device GetDevice(Switch sw, string dn)
	{
		if (dn == null || dn.Length == 0)
			return null;
		foreach (char ch in dn)
			if (!char.IsDigit(ch))
				return null;
		Device d = sw.Devices[dn] as Device;
		if (d == null)
		{
			d = new Device();
			d.DN = dn;
			sw.Devices[dn] = d;
		}
		return d;
	}

	private static Device Target(uint* pbx, int hMon, string dn, out Switch sw)
	{
		if (hMon != 0)
		{
			Mon m = monitors[hMon] as Mon;
			sw = m == null ? null : (Switch)pbxSwitch[m.Pbx];
			return m == null ? null : m.Device;
		}
		sw = pbxSwitch[new IntPtr(pbx)] as Switch;
		return sw == null ? null : GetDevice(sw, dn);
	}

	private static Connection AddConnection(Call call, Device d, int state)
	{
		Connection c = new Connection();
		c.Device = d;
		c.State = state;
		call.Connections.Add(c);
		return c;
	}

	/// <summary>The device's connection in the given state, or in any state for -1.</summary>
	private static Connection FindConnection(Switch sw, Device d, int state)
	{
		foreach (Call call in sw.Calls)
			foreach (Connection c in call.Connections)
				if (c.Device == d && (state == -1 || c.State == state))
					return c;
		return null;
	}

	/// <summary>The device's connection that is not on hold.</summary>
	private static Connection ActiveConnection(Switch sw, Device d)
	{
		foreach (Call call in sw.Calls)
			foreach (Connection c in call.Connections)
				if (c.Device == d && c.State != StHeld)
					return c;
		return null;
	}

	private static Connection Conn(int hMon, int state, out Switch sw)
	{
		Mon m = monitors[hMon] as Mon;
		sw = m == null ? null : (Switch)pbxSwitch[m.Pbx];
		return m == null ? null : FindConnection(sw, m.Device, state);
	}

	private static Call CallOf(Switch sw, Connection c)
	{
		foreach (Call call in sw.Calls)
			if (call.Connections.Contains(c))
				return call;
		return null;
	}

	/// <summary>What a device may do next on its connection, as the MiTAI feature bits.</summary>
	private static uint Allowed(Switch sw, Connection c)
	{
		uint bits = 1u << 18;
		bool other = false;
		foreach (Call call in sw.Calls)
			foreach (Connection x in call.Connections)
				if (x.Device == c.Device && x != c)
					other = true;
		switch (c.State)
		{
			case StReceived: bits |= (1u << 1) | (1u << 3); break;
			case StFailed: bits |= (1u << 4) | (1u << 5) | (1u << 6); break;
			case StHeld: bits |= 1u << 22; break;
			case StEstablished:
				bits |= (1u << 19) | (1u << 16) | (1u << 21) | (1u << 11);
				if (CallOf(sw, c) != null && CallOf(sw, c).Connections.Count > 2)
					bits |= 1u << 10;
				break;
		}
		if (other && c.State != StHeld)
			bits |= (1u << 7) | (1u << 8) | (1u << 9) | (1u << 12) | (1u << 13);
		return bits;
	}

	private static void Notify(Switch sw, Call call, int type, ushort cause, SXEvent template)
	{
		// of a delivery the rung device is told first, then the caller (whose client may then
		// answer at the rung device)
		foreach (Connection c in call.Connections)
			if (type == EvDelivered && c.State == StReceived)
				NotifyDevice(sw, call, c, type, cause, template);
		foreach (Connection c in call.Connections)
			if (type != EvDelivered || c.State != StReceived)
				NotifyDevice(sw, call, c, type, cause, template);
	}

	private static void NotifyDevice(Switch sw, Call call, Connection c, int type, ushort cause, SXEvent template)
	{
		string[] parties = new string[call.Connections.Count];
		for (int i = 0; i < parties.Length; i++)
			parties[i] = ((Connection)call.Connections[i]).Device.DN;
		string connected = "";
		foreach (Connection x in call.Connections)
			if (x != c && connected.Length == 0)
				connected = x.Device.DN;
		// the caller is told the call was delivered, the rung device that it received one
		if (type == EvDelivered && c.State == StReceived)
			type = EvReceived;
		foreach (Mon m in c.Device.Monitors)
		{
			SXEvent ev = NewEvent(m, type, c.State, cause);
			ev.CallID = call.ID;
			ev.CallingDevice = call.Calling;
			ev.CalledDevice = call.Called;
			ev.ConnectedDevice = connected;
			ev.OtherDevice = connected;
			ev.OriginalDestDevice = call.OriginalDest;
			ev.AcdGroupDevice = call.AcdGroup;
			ev.DialledDigits = c.Device.DN == call.Calling ? call.Digits : "";
			ev.Parties = parties;
			ev.FeaturesAllowed = c.State == StIdle ? 0 : Allowed(sw, c);
			if (template != null)
			{
				ev.TransferringDevice = template.TransferringDevice;
				ev.DroppedDevice = template.DroppedDevice;
			}
			Post(m, ev);
		}
		Media(sw, c.Device);
	}

	private static Device NumberAt(string pbxAddress, string dn, out Switch sw)
	{
		sw = switches[pbxAddress] as Switch;
		return sw == null ? null : GetDevice(sw, dn);
	}

	/// <summary>Tells the device's registered set when its voice path opens or closes.</summary>
	private static void Media(Switch sw, Device d)
	{
		bool open = FindConnection(sw, d, StEstablished) != null;
		if (d.Set == null || open == d.MediaOpen)
			return;
		d.MediaOpen = open;
		d.Set(open ? "MEDIA OPEN" : "MEDIA CLOSE");
	}

	private static SXEvent NewEvent(Mon m, int type, int state, ushort cause)
	{
		SXEvent ev = new SXEvent();
		ev.Monitor = m.Handle;
		ev.Type = type;
		ev.State = state;
		ev.Cause = cause;
		ev.Time = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		ev.ThisDevice = m.Device.DN;
		return ev;
	}

	#endregion

	#region Event delivery

	private static void Post(Mon m, SXEvent ev)
	{
		pending.Enqueue(new object[] { m.Pbx, ev });
		Monitor.PulseAll(sync);
	}

	private static void Dispatch()
	{
		while (true)
		{
			object[] item;
			SXEventCallback cb;
			lock (sync)
			{
				while (pending.Count == 0 && dispatcher == Thread.CurrentThread)
					Monitor.Wait(sync);
				if (dispatcher != Thread.CurrentThread)
					return;
				item = (object[])pending.Dequeue();
				cb = callback;
			}
			SXEvent ev = (SXEvent)item[1];
			if (trace)
				Trace.WriteLine(string.Format("MiTAI stand-in: monitor {0} event {1} state {2} cause {3} call {4}", ev.Monitor, ev.Type, ev.State, ev.Cause, ev.CallID));
			try
			{
				if (cb != null)
					cb((uint*)((IntPtr)item[0]).ToPointer(), ev);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
		}
	}

	#endregion

	private static string Text(sbyte* s)
	{
		return s == null ? "" : Marshal.PtrToStringAnsi(new IntPtr(s));
	}

	private static sbyte* Str(string s)
	{
		lock (strings)
		{
			object p = strings[s];
			if (p == null)
				strings[s] = p = Marshal.StringToHGlobalAnsi(s);
			return (sbyte*)((IntPtr)p).ToPointer();
		}
	}
}
