using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using Belikov.GenuineChannels.GenuineTcp;
using SyriFen.BootStrapper;
using SyriFen.Collaboration;
using SyriFen.Contacts;
using SyriFen.DistributedEventService;
using SyriFen.Controls.Services;
using SyriFen.ElderixSoftphone;
using SyriFen.Framework;
using SyriFen.Presence.WiredRedService;
using SyriFen.Telephony;
using SyriFen.YA3;
using SyriFen.YA3.CommunicationWindow;
using SyriFen.YA3.ContactResolver;
using Xunit;

namespace YA.Tests
{
	/// <summary>
	/// The client's telephony classes (SyriFen.Telephony) against TelephonyServer.exe, begun where the client goes
	/// after its licence check: the switch and the desk phones a licensed account would have.
	/// </summary>
	public class TelephonyServerTests : IDisposable
	{
		private const string SwitchIP = "127.0.0.1";
		private static bool channelRegistered;
		private readonly Process server;
		private readonly int port;
		private readonly TelephonyService service;
		private readonly ISwitch phoneSystem;

		public TelephonyServerTests()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelephonyServer.exe") + "\" " + port)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			});
			server.StandardOutput.ReadLine();
			if (!channelRegistered)
			{
				Hashtable properties = new Hashtable();
				properties["name"] = "TelephonyServerTests";
				ChannelServices.RegisterChannel(new GenuineTcpChannel(properties, null, null), false);
				channelRegistered = true;
			}
			service = new TelephonyService("127.0.0.1", port.ToString());
			service.Initialize();
			service.ConfigureSwitch(SwitchIP, false);
			phoneSystem = service.GetSwitch(SwitchIP);
			phoneSystem.ConfigureDevices(new TelephonyDeviceParameters[] { DeskPhone("1001"), DeskPhone("1002"), DeskPhone("1003") });
		}

		public void Dispose()
		{
			service.Shutdown();
			server.Kill();
			server.WaitForExit();
		}

		internal static TelephonyDeviceParameters DeskPhone(string extension)
		{
			return new TelephonyDeviceParameters(extension, PhoneModel.IP830, "", 4, "", "", DeviceType.DeskPhone, "", "");
		}

		private MitaiLine Line(string extension)
		{
			return ((Device)phoneSystem.GetDevice(extension)).GetLines()[0];
		}

		internal static void WaitFor(Func<bool> condition, string what)
		{
			DateTime until = DateTime.Now.AddSeconds(10);
			while (!condition())
			{
				Assert.True(DateTime.Now < until, "Timed out waiting for " + what);
				Thread.Sleep(50);
			}
		}

		internal static LineStatus StatusOf(MitaiLine line)
		{
			ICall call = line.Call;
			return call == null ? LineStatus.Unknown : call.CallData.Status;
		}

		/// <summary>1001 calls 1002, which rings with 1001 as the caller and answers; 1001 hangs up.</summary>
		private ICall Connect(out MitaiLine called)
		{
			ICall call;
			Assert.True(phoneSystem.GetDevice("1001").Dial("1002", out call));
			MitaiLine line = called = Line("1002");
			WaitFor(() => StatusOf(line) == LineStatus.Offering && line.Call.CallData.Parties.Length == 1, "1002 to ring");
			Assert.Equal("1001", line.Call.CallData.Parties[0].Number);
			line.Call.Answer();
			WaitFor(() => StatusOf(Line("1001")) == LineStatus.Connected && StatusOf(line) == LineStatus.Connected, "the call to be connected");
			return call;
		}

		[Fact]
		public void ACallIsPlacedRungAnsweredAndCleared()
		{
			MitaiLine called;
			ICall call = Connect(out called);
			Assert.Equal("1002", call.CallData.Parties[0].Number);

			call.Hangup();
			WaitFor(() => Line("1001").Call == null && called.Call == null, "the call to be cleared");
		}

		[Fact]
		public void TheHolderShowsHoldingAndTheOtherSideRemoteHolding()
		{
			MitaiLine called;
			ICall call = Connect(out called);

			call.Hold();
			WaitFor(() => StatusOf(Line("1001")) == LineStatus.ConversationHold && StatusOf(called) == LineStatus.HoldLine, "the hold");

			call.Unhold();
			WaitFor(() => StatusOf(Line("1001")) == LineStatus.Connected && StatusOf(called) == LineStatus.Connected, "the retrieve");
			Assert.Equal("1001", called.Call.CallData.Parties[0].Number);

			called.Call.Hangup();
			WaitFor(() => Line("1001").Call == null && called.Call == null, "the call to be cleared");
		}

		/// <summary>The monitors restarted on the phone system's return go on past a device whose line query fails: 1001 behind it still rings.</summary>
		[Fact]
		public void AMonitorRestartGoesOnPastADeviceWhoseLineQueryFails()
		{
			((SwitchBase)phoneSystem).Devices[""] = new Device(null, "", SwitchIP, false, PhoneModel.IP830);
			typeof(RemoteSwitch).GetMethod("HandleReEstablishedPbxConnection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(phoneSystem, null);
			ICall call;
			Assert.True(phoneSystem.GetDevice("1002").Dial("1001", out call));
			WaitFor(() => StatusOf(Line("1001")) == LineStatus.Offering, "1001 to ring");
			call.Hangup();
			((SwitchBase)phoneSystem).Devices.Remove("");
		}

		/// <summary>1001's agent logs in as 2001 and makes busy; the switch's agent events come back as its state.</summary>
		[Fact]
		public void AnAgentLogsInAndMakesBusy()
		{
			WaitFor(() => ((Device)phoneSystem.GetDevice("1001")).GetLines().Length > 0, "1001's line");
			IActiveCallDistributionAgent agent = phoneSystem.GetDevice("1001").AcdAgent;
			FeatureEnableStatus login = FeatureEnableStatus.None, busy = FeatureEnableStatus.None;
			agent.ACDAgentLoginStatusChanged += delegate(object sender, FeatureEnabledStatusChangedEventArgs e) { login = e.FeatureEnabledStatus; };
			agent.ACDAgentMakeBusyStatusChanged += delegate(object sender, FeatureEnabledStatusChangedEventArgs e) { busy = e.FeatureEnabledStatus; };

			Assert.True(agent.ACDLogin("2001"));
			WaitFor(() => login == FeatureEnableStatus.Enabled, "the agent to be logged in");
			Assert.Equal("2001", agent.GetACDLogin());

			agent.ACDMakeBusy(1);
			WaitFor(() => busy == FeatureEnableStatus.Enabled, "the agent to be busy");
			agent.ACDCancelBusy();
			WaitFor(() => busy != FeatureEnableStatus.Enabled, "the agent to be ready");
		}

		/// <summary>
		/// The softphone (SyriFen.ElderixSoftphone's sound and SyriFen.Telephony's SoftPhone, on the sound and softphone stand-in) registers
		/// as 1004 with the phone system; a call from 1005 rings it, is answered, opens its voice path and
		/// is recorded.
		/// </summary>
		[Fact]
		public void TheSoftphoneRegistersAndTakesARecordedCall()
		{
			service.ConfigureSwitch("127.0.0.1", false);
			ISwitch local = service.GetSwitch("127.0.0.1");
			SoundFactory.Configure(false);
			local.ConfigureDevices(new TelephonyDeviceParameters[] { new TelephonyDeviceParameters("1004", PhoneModel.Model480, "", 4, "", "", DeviceType.SoftPhone, "", ""), DeskPhone("1005") });
			service.ConfigureMiAudio(new TspParams("127.0.0.1", "", "1004", "", "pc", "user", "127.0.0.1"));
			ISoftPhone softphone = local.SoftPhone;
			ManualResetEvent talking = new ManualResetEvent(false);
			softphone.MediaRxOpen += delegate { talking.Set(); };
			WaitFor(() => softphone.SoftphoneStatus == SoftphoneStatus.Connected, "the softphone to register");

			ICall call;
			Assert.True(local.GetDevice("1005").Dial("1004", out call));
			MitaiLine line = ((Device)local.GetDevice("1004")).GetLines()[0];
			WaitFor(() => StatusOf(line) == LineStatus.Offering, "1004 to ring");
			line.Call.Answer();
			Assert.True(talking.WaitOne(10000), "the voice path to open");
			WaitFor(() => SoundFactory.SoundInstance.VoicePathStarted, "the voice path to start");

			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
			SoundFactory.SoundInstance.StartRecording(file);
			Thread.Sleep(250);
			SoundFactory.SoundInstance.StopRecording(file);
			Assert.True(new FileInfo(file).Length > 44 + 2 * 8000 / 10);
			call.Hangup();
			WaitFor(() => line.Call == null, "the call to be cleared");
		}

		/// <summary>
		/// The distributed event client stopped and started again, as the proxy client does when the
		/// telephony server comes back, takes its events on one listener thread.
		/// </summary>
		[Fact]
		public void AnEventClientStartedAgainAfterAStopListensOnOneThread()
		{
			DistributedEventClient client = new DistributedEventClient("127.0.0.1", port.ToString());
			client.IsAliveTimeSpan = TimeSpan.FromMilliseconds(50);
			List<int> threads = new List<int>();
			client.DistributedEventRecieved += delegate
			{
				lock (threads)
					threads.Add(Thread.CurrentThread.ManagedThreadId);
				Thread.Sleep(20);
			};
			client.Start();
			Thread.Sleep(200);
			client.Stop();
			Thread.Sleep(200);
			client.Start();
			Thread.Sleep(500);
			Assert.True(client.Subscribe("YA.Tests.Event"));
			for (int i = 0; i < 10; i++)
				client.Signal(new DistributedEvent("YA.Tests.Event"));
			WaitFor(() => { lock (threads) return threads.Count == 10; }, "the events");
			client.Stop();
			client.Dispose();
			Assert.Single(threads.Distinct());
		}

		/// <summary>1001 consults 1003 while 1002 waits and transfers: 1002 and 1003 talk, 1001 is free.</summary>
		[Fact]
		public void AConsultationTransferLeavesTheOtherTwoTalking()
		{
			MitaiLine called;
			ICall call = Connect(out called);
			MitaiLine consulted = Line("1003");

			Assert.True(call.TransConfInit("1003"));
			WaitFor(() => StatusOf(called) == LineStatus.HoldLine && StatusOf(consulted) == LineStatus.Offering, "1002 to wait and 1003 to ring");
			consulted.Call.Answer();
			WaitFor(() => StatusOf(consulted) == LineStatus.Connected, "the consultation");

			call.CompleteTransfer();
			WaitFor(() => Line("1001").Call == null && StatusOf(called) == LineStatus.Connected && StatusOf(consulted) == LineStatus.Connected, "the transfer");
			Assert.Equal("1003", called.Call.CallData.Parties[0].Number);
			Assert.Equal("1002", consulted.Call.CallData.Parties[0].Number);
		}

		/// <summary>A quick conference's dial string: the access number is called, the rest sent as tones once it answers.</summary>
		[Fact]
		public void AQuickConferenceDialsTheAccessNumberAndSendsTheRestAsTones()
		{
			string tones = "";
			bool complete = false;
			ICall call;
			Assert.True(phoneSystem.GetDevice("1001").Dial("1003,,445577#", out call));
			call.OutpulsingDigits += (sender, e) => { tones += e.Digits; complete |= e.CurrentState == OutpulseState.Complete; };
			MitaiLine bridge = Line("1003");
			WaitFor(() => StatusOf(bridge) == LineStatus.Offering, "the access number to ring");
			Assert.Equal("", tones);
			bridge.Call.Answer();
			WaitFor(() => complete, "the tones");
			// SyriFen.Telephony raises each digit's event on its own thread, so they may be seen in another order.
			Assert.Equal("#445577".ToCharArray(), tones.ToCharArray().OrderBy(c => c).ToArray());
		}

		/// <summary>
		/// A call window joined to a call that rang and went away before the window was joined to it
		/// (a redirected call) closes; the client's services live in an application domain of their own.
		/// </summary>
		[Fact]
		public void ACallWindowJoinedToACallAlreadyGoneIdleCloses()
		{
			AppDomain domain = AppDomain.CreateDomain("CallWindowUser", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				CallWindowUser user = (CallWindowUser)domain.CreateInstanceAndUnwrap(typeof(CallWindowUser).Assembly.FullName, typeof(CallWindowUser).FullName);
				Assert.True(user.JoinACallThatRangAndWentIdle(port), "the call window to close");
			}
			finally
			{
				TestRun.Unload(domain);
			}
		}

		/// <summary>
		/// Handle calls, opened as the configuration window opens it with the softphone available, saves the
		/// alert device "None" chosen there as the sound layer's empty device: alerts are off.
		/// </summary>
		[Fact]
		public void HandleCallsSavesTheAlertDeviceNoneAsTheEmptyDevice()
		{
			AppDomain domain = AppDomain.CreateDomain("CallWindowUser", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				CallWindowUser user = (CallWindowUser)domain.CreateInstanceAndUnwrap(typeof(CallWindowUser).Assembly.FullName, typeof(CallWindowUser).FullName);
				Assert.Equal("rs_none", user.SaveTheAlertDeviceNone(port));
			}
			finally
			{
				TestRun.Unload(domain);
			}
		}

		/// <summary>
		/// The dial box keeps an invalid number open for correction; closed then from its system menu,
		/// it reports a cancel as its Cancel button does.
		/// </summary>
		[Fact]
		public void TheDialBoxClosedAfterAnInvalidNumberReportsACancel()
		{
			PhoneEntryForm form = new PhoneEntryForm();
			int closed = 0;
			form.PhoneEntryClosed += delegate { closed++; };
			form.Show();
			form.InputText = "abc";
			typeof(PhoneEntryForm).GetMethod("OnOkButtonClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
			Assert.True(form.Visible);

			form.Close();
			Assert.Equal(1, closed);
		}
	}

	/// <summary>A user of the client with its services booted as the boot manager does and its phone on the telephony server.</summary>
	public class CallWindowUser : MarshalByRefObject
	{
		/// <summary>1001 calls 1002 and hangs up while 1002 rings; a call window is then joined to 1002's call as the controller joins it, with the status last seen (offered).</summary>
		public bool JoinACallThatRangAndWentIdle(int port)
		{
			TelephonyService service = Boot(port);
			try
			{
				ISwitch phoneSystem = service.GetSwitch("127.0.0.1");
				phoneSystem.ConfigureDevices(new TelephonyDeviceParameters[] { TelephonyServerTests.DeskPhone("1001"), TelephonyServerTests.DeskPhone("1002") });
				ICall call;
				Assert.True(phoneSystem.GetDevice("1001").Dial("1002", out call));
				MitaiLine line = ((Device)phoneSystem.GetDevice("1002")).GetLines()[0];
				TelephonyServerTests.WaitFor(() => TelephonyServerTests.StatusOf(line) == LineStatus.Offering, "1002 to ring");
				ICall offered = line.Call;
				call.Hangup();
				TelephonyServerTests.WaitFor(() => offered.CallData.Status == LineStatus.Idle, "the call to go idle");

				CommunicationWindow window = new CommunicationWindow();
				window.AttachToLine(offered, phoneSystem.GetDevice("1002"), LineStatus.Offering);
				window.Show();
				for (int i = 0; i < 500 && !window.IsDisposed && window.Visible; i++, Thread.Sleep(10))
					Application.DoEvents();
				return window.IsDisposed || !window.Visible;
			}
			finally
			{
				service.Shutdown();
			}
		}

		/// <summary>
		/// Opens Handle calls with the softphone 1004 available, chooses the alert device "None" (rs_none, localized)
		/// and saves; gives the sound layer's alert device then.
		/// </summary>
		public string SaveTheAlertDeviceNone(int port)
		{
			TelephonyService service = Boot(port);
			try
			{
				SoundFactory.Configure(false);
				service.GetSwitch("127.0.0.1").ConfigureDevices(new TelephonyDeviceParameters[] { new TelephonyDeviceParameters("1004", PhoneModel.Model480, "", 4, "", "", DeviceType.SoftPhone, "", "") });
				AppSettingsService.Instance.SwitchIP = "127.0.0.1";
				AppSettingsService.Instance.SPExtension = "1004";
				SyriFen.YA3.Services.HidActionService.Instance.Initialize();
				App.MainUIThread.Execute(new MethodInvoker(delegate
				{
					HandleCallsPropertySheet sheet = new HandleCallsPropertySheet("Handle calls");
					((IPropertySheet)sheet).Initialize();
					((SyriFen.Controls.ComboBoxControl)((IPropertySheet)sheet).Content.Controls.Find("alertCombo", true)[0]).SelectedItem = "None";
					((IPropertySheet)sheet).Save();
				}));
				return SoundFactory.SoundInstance.GetCurrentDevice(SoundDevice.Alert);
			}
			finally
			{
				service.Shutdown();
			}
		}

		/// <summary>Boots the services as the boot manager does and the telephony service, on the server at the port, with its switch.</summary>
		private static TelephonyService Boot(int port)
		{
			SyriFen.Branding.AppBrand.Initialize("YA.brf");
			StoreService.StoreLocation = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			foreach (IBootable booted in new IBootable[] { StoreService.Instance, OfflineService.Instance, AppSettingsService.Instance, LanguageService.Instance,
				ActionListService.Instance, DatabaseStoreService.Instance, ContactsService.Instance, AppearanceService.Instance, WiredRedClientService.Instance, SyriFen.MSN.MSNMessengerService.Instance })
				booted.Initialize();
			App.ServiceRegistry.Add(typeof(ContactResolverService).FullName, ContactResolverService.Instance);
			App.ServiceRegistry.Add(typeof(CollaborationServiceProxy).FullName, CollaborationServiceProxy.Instance);

			Hashtable properties = new Hashtable();
			properties["name"] = "CallWindowUser";
			ChannelServices.RegisterChannel(new GenuineTcpChannel(properties, null, null), false);
			TelephonyService service = new TelephonyService("127.0.0.1", port.ToString());
			service.Initialize();
			App.ServiceRegistry.Add(typeof(TelephonyService).FullName, service);
			service.ConfigureSwitch("127.0.0.1", false);
			return service;
		}
	}
}
