using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyriFen.BootStrapper;
using SyriFen.Controls.Services;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.YA3;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.CorporateContactsSynchronizer;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using Xunit;

namespace YA.Tests
{
	/// <summary>
	/// Two clients, each the client's own WiredRedService in an application domain of its own (the
	/// service is a singleton), logged on to the presence server stand-in on a free port.
	/// </summary>
	public class PresenceTests : IDisposable
	{
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		private readonly ArrayList domains = new ArrayList();

		public PresenceTests()
		{
			this.listener.Start();
			Thread server = new Thread(new Stubs.PresenceServer.PresenceServer(this.listener).Run);
			server.IsBackground = true;
			server.Start();
		}

		public void Dispose()
		{
			this.listener.Stop();
			foreach (AppDomain domain in this.domains)
				TestRun.Unload(domain);
		}

		[Fact]
		public void AStatusChangeReachesTheOtherClient()
		{
			PresenceClient alice = this.LogOn("{A1}", "Alice");
			PresenceClient bob = this.LogOn("{B1}", "Bob");
			Assert.True(alice.WaitFor("{B1} online"));

			bob.SetStatus(PresenceStatus.busy, "Out to lunch");

			Assert.True(alice.WaitFor("{B1} busy Out to lunch"));
		}

		[Fact]
		public void AChatMessageReachesTheOtherClient()
		{
			PresenceClient alice = this.LogOn("{A2}", "Alice");
			PresenceClient bob = this.LogOn("{B2}", "Bob");
			Assert.True(alice.WaitFor("{B2} online"));

			alice.Chat("{B2}", "Hello Bob");

			Assert.True(bob.WaitFor("{A2} says Hello Bob"));
		}

		[Fact]
		public void AClientThatLeavesIsSeenOffline()
		{
			PresenceClient alice = this.LogOn("{A3}", "Alice");
			PresenceClient bob = this.LogOn("{B3}", "Bob");
			Assert.True(bob.WaitFor("{A3} online"));

			alice.LogOff();

			Assert.True(bob.WaitFor("{A3} offline"));
		}

		[Fact]
		public void AContactThatGoesOfflineIsReportedRemoved()
		{
			PresenceClient alice = this.LogOn("{A6}", "Alice");
			ChatUser bob = (ChatUser)this.Domain("{B6}", AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).CreateInstanceAndUnwrap(typeof(ChatUser).Assembly.FullName, typeof(ChatUser).FullName);
			Assert.True(bob.LogOn("{B6}", "Bob", this.Port));
			Assert.True(bob.WaitFor("{A6} online"));

			alice.LogOff();

			Assert.True(bob.WaitFor("{A6} removed"));
		}

		[Fact]
		public void AChatTheUserStartsOpensItsWindow()
		{
			PresenceClient bob = this.LogOn("{B4}", "Bob");
			AppDomain domain = AppDomain.CreateDomain("{A4}", null, AppDomain.CurrentDomain.SetupInformation);
			this.domains.Add(domain);
			ChatUser alice = (ChatUser)domain.CreateInstanceAndUnwrap(typeof(ChatUser).Assembly.FullName, typeof(ChatUser).FullName);
			Assert.True(alice.LogOn("{A4}", "Alice", this.Port));
			Assert.True(alice.WaitFor("{B4} online"));

			Assert.Equal("{B4}", alice.StartChat("{B4}"));
		}

		[Fact]
		public void TheYAServersPresenceAgentLogsOnUnderTheUIDOfItsStore()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			string configuration = Path.Combine(folder, "YAServer.config");
			File.WriteAllText(configuration, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Replace("<configuration>",
				"<configuration><configSections><section name=\"YAServerSettings\" type=\"System.Configuration.NameValueSectionHandler, System\" /></configSections>"
				+ "<YAServerSettings><add key=\"WiredRedServer_IP\" value=\"127.0.0.1\" /><add key=\"WiredRedServer_Port\" value=\"" + this.Port + "\" /></YAServerSettings>"));
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				PresenceAgent agent = (PresenceAgent)this.Domain("YAServer", configuration).CreateInstanceAndUnwrap(typeof(PresenceAgent).Assembly.FullName, typeof(PresenceAgent).FullName);
				string uid = agent.Boot(Path.Combine(folder, "store.dat"));

				Assert.Contains("Logon of WiredRed Server Service (" + uid + ")", output.ToString());
			}
			finally
			{
				Console.SetOut(console);
			}
		}

		[Fact]
		public void ACallSetsTheSignedInCommunicatorOnThePhone()
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Messengers.txt");
			File.WriteAllText(file, "CommunicatorAPI\tservice\t{83D4679F-B6D7-11D2-BF36-00C04FB90A03}\tSIP Communications Service\tann@example.com\tAnn Lee\tONLINE\n");
			try
			{
				CommunicatorUser ann = (CommunicatorUser)this.Domain("Ann", AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).CreateInstanceAndUnwrap(typeof(CommunicatorUser).Assembly.FullName, typeof(CommunicatorUser).FullName);

				Assert.True(ann.SetOnThePhone());
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void RefusedPresenceLogonsAreRetriedByOneLoginThread()
		{
			TcpListener refusing = new TcpListener(IPAddress.Loopback, 0);
			refusing.Start();
			try
			{
				LoginUser user = (LoginUser)this.Domain("refused", AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).CreateInstanceAndUnwrap(typeof(LoginUser).Assembly.FullName, typeof(LoginUser).FullName);
				user.Connect(((IPEndPoint)refusing.LocalEndpoint).Port);
				int logons = 0;
				for (DateTime end = DateTime.Now.AddSeconds(12); DateTime.Now < end; Thread.Sleep(50))
					for (; refusing.Pending(); logons++)
						refusing.AcceptTcpClient().Close();

				Assert.InRange(logons, 1, 2);
			}
			finally
			{
				refusing.Stop();
			}
		}

		private int Port
		{
			get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
		}

		private AppDomain Domain(string name, string configurationFile)
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = configurationFile;
			AppDomain domain = AppDomain.CreateDomain(name, null, setup);
			this.domains.Add(domain);
			return domain;
		}

		private PresenceClient LogOn(string uid, string name)
		{
			AppDomain domain = this.Domain(uid, AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
			PresenceClient client = (PresenceClient)domain.CreateInstanceAndUnwrap(typeof(PresenceClient).Assembly.FullName, typeof(PresenceClient).FullName);
			Assert.True(client.LogOn(uid, name, this.Port));
			return client;
		}
	}

	/// <summary>A user of the client: its services and chat window controller booted as the boot manager does.</summary>
	public class ChatUser : PresenceClient
	{
		public new bool LogOn(string uid, string name, int port)
		{
			SyriFen.Branding.AppBrand.Initialize("YA.brf");
			StoreService.StoreLocation = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
			foreach (IBootable service in new IBootable[] { StoreService.Instance, OfflineService.Instance, AppSettingsService.Instance, LanguageService.Instance,
				ActionListService.Instance, DatabaseStoreService.Instance, ContactsService.Instance, AppearanceService.Instance, WiredRedClientService.Instance, AdvisoryMessageService.Instance,
				CorporateContactsSynchService.Instance, DiagnosticsUpdateService.Instance, PresenceService.Instance, SyriFen.MSN.MSNMessengerService.Instance, ContactDisplaySettingsService.Instance })
				service.Initialize();
			new SyriFen.YA3.ChatWindow.ChatWindowController().Powerup(null);
			PresenceService.Instance.ContactRemoved += delegate(object sender, StatusChangeEventArgs e) { this.Heard(e.contact.LoginName + " removed"); };
			return base.LogOn(uid, name, port);
		}

		/// <summary>Starts a chat as the contact menu does and gives the participant of the chat window that opens.</summary>
		public string StartChat(string uid)
		{
			WiredRedService.Instance.CreateChatSession(new IWiredRedContact[] { WiredRedService.Instance.GetContactByUID(uid) });
			for (int i = 0; i < 1000; i++, Thread.Sleep(10))
				foreach (Form form in (Form[])App.MainUIThread.Execute(new Func<Form[]>(() => Application.OpenForms.Cast<Form>().ToArray())))
					if (form is SyriFen.YA3.ChatWindow.ChatWindow)
						return ((SyriFen.YA3.ChatWindow.ChatWindow)form).Session.Participants[0].UID;
			return null;
		}
	}

	/// <summary>A user signed in to Communicator: the client's messenger service, set on the phone as a connected call does.</summary>
	public class CommunicatorUser : MarshalByRefObject
	{
		public bool SetOnThePhone()
		{
			IMSNMessengerService messenger = SyriFen.MSN.MSNMessengerService.Instance;
			ManualResetEvent ready = new ManualResetEvent(false), busy = new ManualResetEvent(false);
			messenger.ContactsReady += delegate { ready.Set(); };
			messenger.MyStatusChanged += delegate(object sender, StatusChangeEventArgs e) { if (e.contact.PresenceStatus == PresenceStatus.busy) busy.Set(); };
			SyriFen.MSN.MSNMessengerService.Instance.Initialize();
			messenger.SetEnabled(false, true);
			Assert.True(ready.WaitOne(10000));
			messenger.SetLcsOnThePhoneStatus(true);
			return busy.WaitOne(10000);
		}
	}

	/// <summary>A user whose presence logon the client service starts, as the presence service does at boot.</summary>
	public class LoginUser : MarshalByRefObject
	{
		public void Connect(int port)
		{
			StoreService.StoreLocation = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			foreach (IBootable service in new IBootable[] { StoreService.Instance, OfflineService.Instance, WiredRedClientService.Instance })
				service.Initialize();
			WiredRedClientService.Instance.SetServer("127.0.0.1", port.ToString());
			WiredRedClientService.Instance.ConnectWiredRed("", "1001", "", "Ann", "", "Lee");
		}
	}

	/// <summary>The YA server's presence agent, booted as the YA server does: its store, then the service.</summary>
	public class PresenceAgent : MarshalByRefObject
	{
		public string Boot(string store)
		{
			StoreService.StoreLocation = store;
			((IBootable)StoreService.Instance).Initialize();
			WiredRedServerService.Instance.Initialize();
			for (int i = 0; i < 1000 && !WiredRedServerService.Instance.WiredRedService.Connected; i++)
				Thread.Sleep(10);
			return (string)StoreService.Instance["PresenceServiceUID"];
		}
	}

	/// <summary>One client: the service, as the chat feature and the presence service use it, noting what it hears.</summary>
	public class PresenceClient : MarshalByRefObject
	{
		private readonly WiredRedService wrs = WiredRedService.Instance;
		private readonly ArrayList heard = new ArrayList();
		private readonly ManualResetEvent connected = new ManualResetEvent(false);
		private IChatSession session;

		public bool LogOn(string uid, string name, int port)
		{
			this.wrs.Initialize();
			this.wrs.ConnectComplete += delegate { this.connected.Set(); };
			this.wrs.ContactAdded += this.OnStatus;
			this.wrs.ContactStatusChanged += this.OnStatus;
			this.wrs.ChatSessionStarted += delegate(object sender, IChatSession session)
			{
				this.session = session;
				session.Text += delegate(IChatSession s, ChatTextEventArgs e) { this.Heard(e.Sender.UID + " says " + e.Text); };
			};
			if (!this.wrs.Login(uid, "127.0.0.1", port, name) || !this.connected.WaitOne(10000))
				return false;
			this.wrs.ChatFeatureEnabled = true;
			return this.wrs.RequestStatusForAll();
		}

		public void LogOff()
		{
			this.wrs.Disconnect();
		}

		public void SetStatus(PresenceStatus status, string message)
		{
			this.wrs.SetStatus(status);
			this.wrs.SetStatusMessage(message);
		}

		public void Chat(string uid, string text)
		{
			this.wrs.CreateChatSession(new IWiredRedContact[] { this.wrs.GetContactByUID(uid) });
			for (int i = 0; this.session == null && i < 1000; i++)
				Thread.Sleep(10);
			this.session.SendText(text);
		}

		public bool WaitFor(string what)
		{
			for (int i = 0; i < 1000; i++)
			{
				lock (this.heard)
					if (this.heard.Contains(what))
						return true;
				Thread.Sleep(10);
			}
			return false;
		}

		private void OnStatus(object sender, StatusChangeEventArgs e)
		{
			IWiredRedContact contact = (IWiredRedContact)e.contact;
			this.Heard((contact.UID + " " + contact.PresenceStatus + " " + contact.StatusMessage).Trim());
		}

		protected void Heard(string what)
		{
			lock (this.heard)
				this.heard.Add(what);
		}
	}
}
