/*
 * Connects the application to the Windows Address Book. It checks the registry to see whether the
 * provider is installed and set up for the current user. It then creates a session from the DLL
 * path recorded under the local machine key, opens the personal address book container and
 * registers a modification sink. Items are resolved from hex-encoded entry ids, from data objects
 * or from row snapshots. Change handlers are stored per item ID and raised through Fire. The sync
 * lock guards the session fields, so repeated Open or Close calls return early.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using MAPISharp;
using SyriFen.PIM.BaseClasses;
using SyriFen.Utilities;

namespace SyriFen.PIM.WAB
{
	/// <summary>
	/// The PIMSource implementation used by the WAB provider. You can obtain
	/// the only instance of this class through the Instance static member.
	/// </summary>

	internal class PIMSource : BasePIMSource
	{
		/// <summary>
		/// Used both as the per-user presence check and, with a DLLPath suffix, as the machine-wide
		/// install location.
		/// </summary>
		private const string RegPath = "SOFTWARE\\Microsoft\\WAB";

		private MAPISharp.IMAPIAddressBook wab;
		private MAPISharp.IMAPIContainer pab;
		private IFolder rootFolder;
		/// <summary>
		/// Token returned by Advise in Open; Close passes it to Cancel before disposing the
		/// session.
		/// </summary>
		private object ticket;

		protected override bool CheckIfInstalled()
		{
			Version version = Environment.OSVersion.Version;
			bool beforeVista = version.Major < 6;
			// All three must hold: a recorded DLL path, a per-user key, and an OS major version
			// below 6.
			return GetInstallPath() != null && CheckCurrentUser() && beforeVista;
		}

		private static bool CheckCurrentUser()
		{
			RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PIMSource.RegPath, false);
			if (key != null)
			{
				key.Close();
				return true;
			}
			return false;
		}

		private static string GetInstallPath()
		{
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
				PIMSource.RegPath + "\\DLLPath", false);
			if (key == null)
				return null;
			try
			{
				// Reads the key's default value, which holds the DLL path.
				return (string) key.GetValue(null);
			}
			finally
			{
				key.Close();
			}
		}

		public void Fire(IWABItem item)
		{
			// Looked up without the events lock; a Hashtable indexer yields null for an ID with no
			// handlers.
			ItemChangedEventHandler handler = (ItemChangedEventHandler)
				events[item.ID];
			Events.RaiseAsync(handler, this, new ItemChangedEventArgs(item));
		}

		public void Fire(AdviseItem ai, bool exists)
		{
			if (exists)
			{
				IWABItem item = GetObject(ai.ID) as IWABItem;
				if (item != null)
					Fire(item);
			}
			else
			{
				// A removed entry can no longer be opened, so the item is built from the cells
				// cached in the advise snapshot and marked as not existing.
				IWABItem item = Tools.GetItem(this, ai.Cells) as IWABItem;
				if (item != null)
				{
					item.Exists = false;
					Fire(item);
				}
			}
		}

		public void AddHandler(IItem item, ItemChangedEventHandler h)
		{
			lock (events.SyncRoot)
			{
				ItemChangedEventHandler handler = (ItemChangedEventHandler)
					events[item.ID];
				// Combining into a missing entry starts from null. If the result is still null,
				// the key is dropped so the table never keeps empty entries.
				handler += h;
				events[item.ID] = handler;
				if (handler == null)
					events.Remove(item.ID);
			}
		}

		public void RemoveHandler(IItem item, ItemChangedEventHandler h)
		{
			lock (events.SyncRoot)
			{
				ItemChangedEventHandler handler = (ItemChangedEventHandler)
					events[item.ID];
				// Removing the last delegate leaves null, which removes the ID from the table.
				handler -= h;
				events[item.ID] = handler;
				if (handler == null)
					events.Remove(item.ID);
			}
		}

		/// <summary>
		/// Carries the source and entry id to MAPIViewer.View, whose Invoke calls wab.Details with
		/// that id.
		/// </summary>
		private class Viewer : MAPIViewer
		{
			public PIMSource source;
			public byte[] id;

			public override void Invoke()
			{
				source.wab.Details(id);
			}
		}
		
		public void View(byte[] id)
		{
			Viewer v = new Viewer();
			v.source = this;
			v.id = id;
			MAPIViewer.View(v);
		}

		public override string Name
		{
			get
			{
				return "wab";
			}
		}

		public override string DisplayName
		{
			get
			{
				return Constants.FolderName;
			}
		}

		public override void Open()
		{
			lock (sync)
			{
				// Already open: repeated calls are no-ops.
				if (pab != null)
					return;

				if (!CheckCurrentUser())
					throw new GeneralFailureException("Current user has not yet " +
						"setup WAB.");

				string path = GetInstallPath();

				if (path == null)
					throw new GeneralFailureException("Could not locate the WAB " +
						"provider.");

				try
				{
					wab = MAPISharp.WAB.Create(path);
					pab = (MAPISharp.IMAPIContainer) wab.OpenEntry(
						wab.GetPersonalAddressBook(), typeof(MAPISharp.IMAPIContainer));
					// The root folder must exist before Advise, because the sink receives it.
					rootFolder = new Folder(this, pab);
					ticket = wab.Advise(null, new EventGenerator(this, rootFolder),
						MAPIObjectEventCode.Modified);
				}
				catch (MAPIException ex)
				{
					// Partial setup is disposed and the fields are reset, so IsOpen stays false
					// after a failed open.
					Tools.Dispose(wab, pab);
					wab = null;
					pab = null;
					rootFolder = null;
					throw new GeneralFailureException("Could not open the " +
						"WAB provider.", ex);
				}
			}
		}

		public override void Close()
		{
			lock (sync)
			{
				if (pab == null)
					return;

				// The viewer is shut down and the handlers are dropped first; the advise is then
				// cancelled while wab is still alive, before disposal.
				MAPISharp.MAPIViewer.Shutdown();
				events.Clear();

				if (wab != null)
					wab.Cancel(ticket);

				Tools.Dispose(wab, pab);
				wab = null;
				pab = null;
				rootFolder = null;
			}
		}

		public override bool IsOpen
		{
			get
			{
				lock (sync)
				{
					return pab != null;
				}
			}
		}

		public object GetObject(byte[] id)
		{
			MAPISharp.IMAPIProp prop = null;
			try
			{
				// Runs without taking sync and needs an open pab. All properties are read, then
				// sorted so the binary searches in Tools.Find work.
				prop = (MAPISharp.IMAPIProp) pab.OpenEntry(id,
					typeof(MAPISharp.IMAPIProp));
				MAPISharp.MAPICell[] cells = prop.GetProps(null);
				Tools.Sort(cells);
				return Tools.GetItem(this, cells);
			}
			catch (MAPISharp.MAPIException ex)
			{
				Tools.Log(ex);
			}
			finally
			{
				// Runs even on the success path, so the property object is released after the item
				// has copied its cells.
				Tools.Dispose(prop);
			}
			return null;
		}

		public override object GetObject(string id)
		{
			string objid, branch;
			PIMID.ParseID(id, out objid, out branch);
			lock (sync)
			{
				if (pab == null)
					return null;
				// An empty branch names the root folder. Otherwise the branch is the hex text made
				// by Tools.BuildID; for example, entry id bytes 0A FF give "0AFF", which decodes
				// back to the same two bytes.
				if (branch.Length <= 0)
					return rootFolder;
				return GetObject(Tools.DecodeBinary(branch));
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

		public override object GetObject(IDataObject data)
		{
			lock (sync)
			{
				if (pab == null)
					return null;

				Stream stream = data.GetData("WABEntryIDList") as Stream;
				if (stream != null)
				{
					// The whole stream is read into one buffer; a malformed layout makes
					// GetEntryIDList throw IndexOutOfRangeException, which is logged, and null is
					// returned.
					byte[] buf = new byte[stream.Length];
					stream.Read(buf, 0, buf.Length);
					try
					{
						byte[][] entries = Tools.GetEntryIDList(buf);
						return new SelectionCollection(this, entries);
					}
					catch (IndexOutOfRangeException ex)
					{
						Tools.Log(ex);
						// invalid buffer?
					}
				}
			}
			return null;
		}

		public override bool HasObject(WellKnownObject obj)
		{
			return obj == WellKnownObject.RootFolder;
		}

		public override bool HasObject(IDataObject obj)
		{
			return obj.GetDataPresent("WABEntryIDList");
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
				return CommonTools.IsDefaultApp("Contacts", "Address Book");
			}
		}

		public override bool HasFolders
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Used to implement AdviseItemEnumerator: returns the properties that
		/// we need to fire events.
		/// </summary>

		private class AdviseItemEnumerator : RowEnumerator
		{
			/// <summary>
			/// Passing the table to the base means GetTable resets it before enumeration, and the
			/// default Release leaves it open for GetAdviseItems to dispose.
			/// </summary>
			public AdviseItemEnumerator(IMAPITable table, IMAPIContainer pab) :
				base(table)
			{
				this.tags = new int[] { MAPITag.PR_ENTRYID, MAPITag.PR_OBJECT_TYPE,
					MAPITag.PR_LAST_MODIFICATION_TIME };
				this.pab = pab;
			}

			protected override object Translate(MAPIRow row)
			{
				IMAPIProp prop = null;
				try
				{
					// The table's only column is the entry id; each entry is reopened to fetch its
					// id, object type and modification time.
					byte[] id = (byte[]) row.Cells[0].Value;
					prop = (IMAPIProp) pab.OpenEntry(id, typeof(IMAPIProp));
					MAPICell[] cells = prop.GetProps(tags);
					Tools.Sort(cells);
					return new AdviseItem(cells);
				}
				catch (MAPIException ex)
				{
					Tools.Log(ex);
				}
				finally
				{
					Tools.Dispose(prop);
				}
				// Null marks a failed entry; GetAdviseItems skips it.
				return null;
			}

			private int[] tags;
			private IMAPIContainer pab;
		}

		/// <summary>
		/// Builds a snapshot of every entry's id, type and modification time, sorted by
		/// AdviseItem's own ordering. On a MAPI failure, whatever was gathered so far is returned.
		/// </summary>
		public System.Collections.IList GetAdviseItems()
		{
			MAPISharp.IMAPITable itable = null;
			ArrayList a = new ArrayList();
			try
			{
				itable = pab.GetContentsTable();
				a.Capacity = itable.GetRowCount();
				int[] columns = new int[]
				{
					MAPITag.PR_ENTRYID
				};
				itable.SetColumns(columns);
				RowEnumerator rows = new AdviseItemEnumerator(itable, pab);
				foreach (AdviseItem item in rows)
				{
					if (item != null)
						a.Add(item);
				}
				a.Sort();
				return a;
			}
			catch (MAPIException ex)
			{
				Tools.Log(ex);
			}
			finally
			{
				Tools.Dispose(itable);
			}
			return a;
		}

		/// <summary>
		/// Guards wab, pab and rootFolder across Open, Close and lookups.
		/// </summary>
		private object sync = new object();
		/// <summary>
		/// Maps item ID to its combined change delegate; locked on its own SyncRoot.
		/// </summary>
		private Hashtable events = new Hashtable();

		// factory instance
		public static PIMSource Instance = new PIMSource();

		public PIMSource()
		{
		}
	}
}
