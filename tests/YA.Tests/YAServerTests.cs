using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using SyriFen.BootStrapper;
using SyriFen.Collaboration;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.HidService;
using SyriFen.Licensing;
using SyriFen.PolicyBasedForwarding;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3;
using SyriFen.YA3.ACD;
using SyriFen.YA3.Calllog;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.CorporateContactsSynchronizer;
using SyriFen.YA3.CallLogWindow;
using SyriFen.YA3.Services.DialService;
using Xunit;

namespace YA.Tests
{
	/// <summary>
	/// The YA server stand-in on a free port of this machine, fed from its own data file, and the
	/// client's services it needs booted (as the boot manager does) with the server in YASettings.
	/// </summary>
	public class YAServerFixture
	{
		public YAServerFixture()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			string data = Path.Combine(folder, "YAServer.data");
			File.WriteAllLines(data, new[] {
				"device|2341|Example Audio|4097|Example Headset|256|Answer_Hangup=Hook Switch:11:32;Mute_Unmute=Phone Mute:11:47",
				"contact|ada|Ada|Lovelace|Example Corp|5551001|ada@example.com|OU=Engineering,OU=Head Office",
				"call|" + System.Environment.UserName + "|2026-12-01 09:15:00|125|Incoming|5551001|Ada Lovelace|2001|server-call-1",
				"call|somebody-else|2026-12-01 10:40:00|0|Missed|5551003|Grace Hopper|2001|server-call-2",
				"busyreason|1|Lunch",
				"callreason|1|Support",
			});

			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Stubs.YALoginServer.Program.Publish(port, data);

			NameValueCollection settings = new NameValueCollection();
			settings["YAAccountInfo_ServerIP"] = "127.0.0.1";
			settings["YAAccountInfo_ServerPort"] = port.ToString();
			MainClass.YASettings = settings;

			StoreService.StoreLocation = Path.Combine(folder, "store.dat");
			foreach (IBootable service in new IBootable[] { StoreService.Instance, OfflineService.Instance, AppSettingsService.Instance,
				LanguageService.Instance, ActionListService.Instance, DatabaseStoreService.Instance, ContactsService.Instance })
				service.Initialize();
		}
	}

	public class YAServerTests : IClassFixture<YAServerFixture>
	{
		[Fact]
		public void TheLoginIsStillRefused()
		{
			Exception refused = Assert.ThrowsAny<Exception>(() => YALoginServiceProxy.Login(new YAClientID(UserInfo.CurrentUserFullName)));
			Assert.Contains("No license is held for user " + UserInfo.CurrentUserFullName, refused.Message);
		}

		[Fact]
		public void TheUSBDeviceLayoutsOfTheServerReachTheHidActionService()
		{
			ManualResetEvent changed = new ManualResetEvent(false);
			HidActionService service = HidActionService.Instance;
			service.AvailableUSBDevicesChanged += delegate { changed.Set(); };
			service.Initialize();
			try
			{
				Assert.True(changed.WaitOne(10000));
				HidButtonsDictionary buttons = service.GetDefaultConfiguration(new HidDeviceInformation(2341, "Example Audio", 4097, "Example Headset", 256));
				Assert.Equal("Hook Switch", buttons[HidButtonAction.Answer_Hangup].Name);
				Assert.Equal(47, buttons[HidButtonAction.Mute_Unmute].HidUsageId);
			}
			finally
			{
				service.Shutdown();
			}
		}

		[Fact]
		public void APolicySetSentByTheClientComesBackOnTheNextUpdate()
		{
			IBootable profiles = CallForwardProfilesService.Instance;
			profiles.Initialize();
			ForwardProfile profile = new ForwardProfile();
			profile.Name = "Screening";
			profile.PoliciesActive = true;
			SyriFen.YA3.Policy policy = new SyriFen.YA3.Policy();
			policy.Name = "Family";
			policy.Destination = new Destination("Mobile", "5559999");
			policy.Callers.Add(new Caller { PhoneNumber = "5551001" });
			profile.Policies.Add(policy);
			CallForwardProfilesService.Instance.SetActiveProfile(profile);

			IBootable update = CallForwardPolicyUpdateService.Instance;
			update.Initialize();
			try
			{
				AppSettingsService appSettings = AppSettingsService.Instance;
				PolicySet kept = new PolicySet();
				for (int i = 0; i < 100 && kept.Count == 0; i++, Thread.Sleep(100))
				{
					kept = new PolicySet();
					SyriFen.PolicyBasedForwarding.Policy.UpdatePolicy(MainClass.YASettings["YAAccountInfo_ServerIP"], MainClass.YASettings["YAAccountInfo_ServerPort"],
						appSettings.SwitchIP, appSettings.DefaultExtension, ref kept, appSettings.UserID);
				}

				SyriFen.PolicyBasedForwarding.Policy sent = Assert.IsType<SyriFen.PolicyBasedForwarding.Policy>(Assert.Single(kept));
				Assert.Equal("Family", sent.Name);
				Assert.Equal("5559999", sent.Destination);
				Assert.Equal(new object[] { "5551001" }, sent.CallerIds.ToArray());
				// A copy compares equal until its callers are edited, which leaves the set's own.
				PolicySet copy = kept.Copy();
				Assert.True(kept.CopyIsEqual(copy));
				((SyriFen.PolicyBasedForwarding.Policy)copy[0]).CallerIds.Add("5551002");
				Assert.False(kept.CopyIsEqual(copy));
			}
			finally
			{
				update.Shutdown();
				profiles.Shutdown();
			}
		}

		[Fact]
		public void TheCallLogSynchronizerGetsTheServersEntriesForTheLoggedUser()
		{
			Type synchronizer = typeof(HidActionService).Assembly.GetType("SyriFen.YA3.Services.CallLogService.CallLogSynchronizer");
			ICallLogEntry2[] entries = (ICallLogEntry2[])synchronizer.GetMethod("Synchronize", BindingFlags.Public | BindingFlags.Static)
				.Invoke(null, new object[] { string.Empty, DateTime.MinValue });

			ICallLogEntry2 entry = Assert.Single(entries);
			Assert.Equal("server-call-1", entry.Id);
			Assert.Equal("5551001", entry.Number);
			Assert.Equal(TimeSpan.FromSeconds(125), entry.Duration);
		}

		[Fact]
		public void TheCorporateDirectoryOfTheServerIsAddedToTheContacts()
		{
			ManualResetEvent finished = new ManualResetEvent(false);
			CorporateContactsSynchService service = CorporateContactsSynchService.Instance;
			service.SynchronizingFinished += delegate { finished.Set(); };
			((IBootable)service).Initialize();
			try
			{
				Assert.True(finished.WaitOne(10000));
				IContactFilter filter = new ContactFilter();
				filter.Contact.Phones = new IPhone[] { new Phone("", "5551001") };
				IContact contact = Assert.Single(ContactsService.Instance.GetContacts(filter));
				Assert.Equal("Lovelace", contact.LastName);
				Assert.Equal(ContactType.Corporate, contact.Phones[0].ContactType);
			}
			finally
			{
				((IBootable)service).Shutdown();
			}
		}

		[Fact]
		public void ACollaborationCreatedByTheClientIsListedAndDeleted()
		{
			WiredRedClientService.Instance.Initialize();
			IBootable proxyService = CollaborationServiceProxy.Instance;
			proxyService.Initialize();
			try
			{
				CollaborationServiceProxy proxy = CollaborationServiceProxy.Instance;
				CollaborationSettings settings = new CollaborationSettings();
				settings.Topic = "Plans";
				settings.Owner = "ada";
				settings.Password = "R&D #1";
				IContact guest = new Contact("Charles", "Babbage");
				guest.Messengers = new IPresenceContact[] { new PresenceContactBase("Collaboration", "charles", PresenceProvider.Collaboration) };

				string hostURL;
				string[] guestURLs;
				proxy.CreateCollaboration(settings, new[] { guest }, out hostURL, out guestURLs);
				// A password with an ampersand, a blank and a hash stays one parameter of the query a
				// browser sends (up to any '#'), and the sid still follows it.
				string[] hostQuery = hostURL.Split('?')[1].Split('#')[0].Split('&').Select(WebUtility.UrlDecode).ToArray();
				Assert.Contains("password=R&D #1", hostQuery);
				Assert.Contains("sid=ada", hostQuery);
				Assert.Contains("sid=charles", Assert.Single(guestURLs));

				CollaborationSettings listed = Assert.Single(proxy.GetCollaborations("ada"));
				Assert.Equal("Plans", listed.Topic);
				proxy.DeleteCollaboration(listed.DN);
				Assert.Empty(proxy.GetCollaborations("ada"));
			}
			finally
			{
				proxyService.Shutdown();
				WiredRedClientService.Instance.Shutdown();
			}
		}

		[Fact]
		public void TheACDProxyGetsTheSettingsTheServerHolds()
		{
			IACDSettings2 settings = ACDServiceProxy.GetSettings();

			Assert.Equal("No Reason", settings.BusyReasons[0].Label);
			Assert.Equal("Lunch", settings.BusyReasons[1].Label);
			Assert.Equal("Support", Assert.Single(settings.CallReasons).Label);
		}

		/// <summary>Joining a quick conference while no line is free (here the demo switch's phone, which has none) dials nothing and throws nothing.</summary>
		[Fact]
		public void AQuickConferenceIsNotJoinedWhileNoLineIsFree()
		{
			AddDemoSwitch();
			DialService dial = new DialService();

			Assert.Null(Record.Exception(() => dial.Dial(new SyriFen.YA3.QuickConference.QCMeeting { AccessNumber = "5551234", BridgeNumber = "445577" })));
			dial.Shutdown();
			App.ServiceRegistry.Remove(typeof(SyriFen.Telephony.TelephonyService).FullName);
		}

		[Fact]
		public void AClickOnACallLogRowSelectsItAndShowsItsNotes()
		{
			AddDemoSwitch();
			CallLogService calls = new CallLogService();
			DialService dial = new DialService();
			ICallLogEntry2 entry = new CallLogEntry2("call-1", DateTime.Now, "5553001", "5553001", "Ada Lovelace", CallType.Outgoing, 125);
			entry.Annotation = "Call with Ada about the order";
			calls.Add(entry);

			CallLogWindow window = CallLogWindow.Instance;
			System.Windows.Forms.Control list = window.Controls.Find("listViewContainer1", true)[0];
			Assert.NotEqual(IntPtr.Zero, list.Handle);
			// A left click on the first row, as Windows Forms hands it to the list.
			MethodInfo mouseDown = typeof(System.Windows.Forms.Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
			mouseDown.Invoke(list, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 20, 5, 0) });

			Assert.StartsWith("(1/", window.Controls.Find("labelResultsCounter", true)[0].Text);
			Assert.Equal(entry.Annotation, window.Controls.Find("textBoxNotes", true)[0].Text);
			window.Dispose();
			calls.RemoveRange(new ICallLogEntry2[] { entry }, false);
			calls.Shutdown();
			dial.Shutdown();
			App.ServiceRegistry.Remove(typeof(SyriFen.Telephony.TelephonyService).FullName);
		}

		/// <summary>The phone system as the client configures it with no telephony server: a demo switch.</summary>
		private static void AddDemoSwitch()
		{
			AppSettingsService settings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			SyriFen.Telephony.TelephonyService telephony = new SyriFen.Telephony.TelephonyService("127.0.0.1", "1");
			telephony.ConfigureSwitch(settings.SwitchIP, true);
			App.ServiceRegistry.Add(typeof(SyriFen.Telephony.TelephonyService).FullName, telephony);
		}
	}
}
