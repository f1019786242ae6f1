using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;
using SyriFen.Utilities;

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// The PIMSource implementation used by the ACT! provider. You can obtain the only instance
	/// of this class through the Instance static member. Besides the databases it reads, it
	/// receives the contacts the ACT! plug-in sends (XML over WM_COPYDATA to a hidden window)
	/// and raises them as ActUpdateContacts.
	/// </summary>
	internal class PIMSource : BasePIMSource, IActPIMSource
	{
		private readonly object sync = new object();
		private readonly DatabaseCollection databases = new DatabaseCollection();
		private readonly IActServiceProvider service = new ActServiceProvider();
		private SimpleFolder rootFolder;
		private ActContactsDelegate actUpdateContacts;
		private PluginChannel channel;

		// factory instance
		public static PIMSource Instance = new PIMSource();

		public PIMSource()
		{
		}

		protected override bool CheckIfInstalled()
		{
			return service.GetActVersion().Length > 0;
		}

		public override string Name
		{
			get
			{
				return Constants.SourceName;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Constants.FolderName;
			}
		}

		public override ApplicationCategory Category
		{
			get
			{
				return ApplicationCategory.PersonalInformationManager;
			}
		}

		public override bool IsDefaultContactList
		{
			get
			{
				return CommonTools.IsDefaultApp("Contacts", "ACT!");
			}
		}

		/// <summary>
		/// The database the ACT! configuration panel sets (FileName, UserName, Password); setting it
		/// replaces the databases with that one, and only while the source is closed.
		/// </summary>
		public override PIMConfig Configuration
		{
			get
			{
				lock (sync)
				{
					PIMConfig config = new PIMConfig();
					foreach (Database db in databases)
					{
						config["FileName"].Data = db.FileName;
						config["UserName"].Data = db.UserName;
						config["Password"].Data = db.Password;
						config["Password"].Encrypt = true;
					}
					return config;
				}
			}
			set
			{
				lock (sync)
				{
					if (rootFolder != null)
						throw new GeneralFailureException("Configuration cannot be applied while open.");
					databases.Clear();
					// A view saved with no configuration (no database yet) restores none.
					string fileName = value == null ? null : value["FileName"].Data as string;
					if (!string.IsNullOrEmpty(fileName))
						AddDatabase(System.IO.Path.GetFileNameWithoutExtension(fileName), fileName, value["UserName"].Data as string, value["Password"].Data as string);
				}
			}
		}

		#region IActPIMSource

		/// <summary>
		/// Adds a database to read; it is logged on to at the next Open.
		/// </summary>
		public IDatabase AddDatabase(string name, string filename, string username, string password)
		{
			lock (sync)
			{
				Database db = new Database(name, filename, username, password, service);
				databases.Add(db);
				return db;
			}
		}

		public DatabaseCollection Databases
		{
			get
			{
				return databases;
			}
		}

		/// <summary>
		/// The window that receives the plug-in's messages exists while anyone listens.
		/// </summary>
		public event ActContactsDelegate ActUpdateContacts
		{
			add
			{
				lock (sync)
				{
					actUpdateContacts += value;
					if (channel == null)
					{
						channel = new PluginChannel(this);
						channel.Start();
					}
				}
			}
			remove
			{
				lock (sync)
				{
					actUpdateContacts -= value;
					if (actUpdateContacts == null && channel != null)
					{
						channel.Stop();
						channel = null;
					}
				}
			}
		}

		#endregion

		public override void Open()
		{
			lock (sync)
			{
				if (rootFolder != null)
					return;

				if (!IsInstalled)
					throw new GeneralFailureException("ACT! is not installed!");

				SimpleFolder root = new SimpleFolder();
				root.Name = DisplayName;
				root.ID = PIMID.BuildID(Constants.SourceName, string.Empty);
				// The address book folder adds itself to the root; it logs on to every database.
				new AddressBookRootFolder(databases, root, service);
				foreach (Database db in databases)
				{
					root.Folders.Add(new CalendarItemFolder(root, db, service));
				}
				rootFolder = root;
			}
		}

		public override void Close()
		{
			lock (sync)
			{
				if (rootFolder == null)
					return;

				foreach (Database db in databases)
				{
					try
					{
						db.LogOff();
					}
					catch (Exception e)
					{
						Log.LogException("ACT", e);
					}
				}
				rootFolder = null;
			}
		}

		public override bool IsOpen
		{
			get
			{
				lock (sync)
				{
					return rootFolder != null;
				}
			}
		}

		public override object GetObject(string id)
		{
			string source, key;
			PIMID.ParseID(id, out source, out key);
			lock (sync)
			{
				if (rootFolder == null || source != Name)
					return null;
				if (key.Length == 0)
					return rootFolder;
				foreach (IFolder folder in rootFolder.Folders)
				{
					if (folder.ID == id)
						return folder;
					foreach (IFolder child in folder.Folders)
					{
						if (child.ID == id)
							return child;
					}
				}
				return service.GetObject(key, databases);
			}
		}

		public override object GetObject(WellKnownObject obj)
		{
			lock (sync)
			{
				if (obj == WellKnownObject.RootFolder)
					return rootFolder;
			}
			return null;
		}

		public override bool HasObject(WellKnownObject obj)
		{
			return obj == WellKnownObject.RootFolder;
		}

		/// <summary>
		/// Message 0 carries "&lt;contacts update='True|False'&gt;&lt;contact&gt;...&lt;/contacts&gt;" in
		/// ASCII; message 1 (the plug-in's view changed) carries nothing to act on. The items go out as
		/// an IAddressBookItem[], which the contact import takes.
		/// </summary>
		private void OnPluginMessage(int messageID, byte[] data)
		{
			if (messageID != 0 || data == null || data.Length == 0)
				return;

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(System.Text.Encoding.ASCII.GetString(data));
				XmlElement contacts = doc.DocumentElement;
				bool isUpdate = string.Compare(contacts.GetAttribute("update"), "True", true) == 0;

				ArrayList items = new ArrayList();
				foreach (XmlNode node in contacts.SelectNodes("contact"))
				{
					items.Add(new AddressBookItem(node));
				}

				ActContactsDelegate handler;
				lock (sync)
				{
					handler = actUpdateContacts;
				}
				if (handler != null)
					Events.RaiseAsync(handler, new ActContactsEventArgs(isUpdate, items.ToArray(typeof(IAddressBookItem))));
			}
			catch (XmlException e)
			{
				Log.LogException("ACT", e);
			}
		}

		/// <summary>
		/// Hidden window, on its own thread (under Mono on the main UI thread), titled with the channel
		/// name the plug-in sends to.
		/// </summary>
		private class PluginChannel : NativeWindow
		{
			private const int WM_COPYDATA = 0x004A;
			private const int WM_CLOSE = 0x0010;

			private readonly PIMSource source;
			private readonly AutoResetEvent created = new AutoResetEvent(false);
			private Thread thread;

			[StructLayout(LayoutKind.Sequential)]
			private struct COPYDATASTRUCT
			{
				public int dwData;
				public int cbData;
				public IntPtr lpData;
			}

			[DllImport("user32.dll", EntryPoint="PostMessage")]
			private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

			public PluginChannel(PIMSource source)
			{
				this.source = source;
			}

			public void Start()
			{
				// Mono's X11 driver lets each thread's message loop take the X events of every window
				// (racing another thread's paint, taking the event its scrolls wait for), so under Mono
				// the window is made on the main UI thread, whose loop serves it.
				if (Type.GetType("Mono.Runtime") != null)
				{
					SyriFen.Framework.App.MainUIThread.Execute(new ThreadStart(Run));
					return;
				}
				thread = new Thread(new ThreadStart(Run));
				thread.Name = "ACT! plug-in channel";
				thread.IsBackground = true;
				thread.Start();
				created.WaitOne();
			}

			public void Stop()
			{
				if (Handle != IntPtr.Zero)
					PostMessage(Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
			}

			private void Run()
			{
				try
				{
					CreateParams cp = new CreateParams();
					cp.Caption = Constants.SourceChannelName;
					CreateHandle(cp);
				}
				catch (Exception e)
				{
					Log.LogException("ACT", e);
					created.Set();
					return;
				}
				created.Set();
				if (Type.GetType("Mono.Runtime") == null)
					System.Windows.Forms.Application.Run();
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_COPYDATA)
				{
					// lpData is valid only during this message, so the bytes are copied out.
					COPYDATASTRUCT cds = (COPYDATASTRUCT) m.GetLParam(typeof(COPYDATASTRUCT));
					byte[] data = new byte[cds.cbData];
					if (cds.cbData > 0)
						Marshal.Copy(cds.lpData, data, 0, cds.cbData);
					source.OnPluginMessage(cds.dwData, data);
					m.Result = IntPtr.Zero;
					return;
				}
				if (m.Msg == WM_CLOSE)
				{
					if (Type.GetType("Mono.Runtime") == null)
					{
						DestroyHandle();
						System.Windows.Forms.Application.ExitThread();
					}
					else
					{
						// Mono's X11 driver takes every window it destroys for a control's, so the
						// handle is let go before the driver destroys the window; the main UI thread's
						// loop, which served it, goes on.
						IntPtr handle = Handle;
						Type driver = typeof(NativeWindow).Assembly.GetType("System.Windows.Forms.XplatUI");
						System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
						ReleaseHandle();
						driver.GetMethod("DestroyWindow", flags).Invoke(null, new object[] { handle });
					}
					return;
				}
				base.WndProc(ref m);
			}
		}
	}
}
