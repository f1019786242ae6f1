/*
 * Wraps either a MAPI address book or one message store as a top-level folder; the constructor
 * used decides which object sits in Object, and most members branch on that type. Collections,
 * folders and items get this root and call back into it to open entries, build IDs, read property
 * cells and turn them into items. Cells read through GetInterestingTags are passed through a
 * TagMap and sorted before Tools.GetItem or an item constructor sees them. Change notifications
 * are kept in a keyed table of sinks, and each sink raises ItemChanged events asynchronously.
 * Dispose releases only the opened object.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using MAPISharp;
using SyriFen.Utilities;
using SyriFen.PIM.BaseClasses;
using SyriFen.PIM.OutlookEx.Helpers;

namespace SyriFen.PIM.OutlookEx
{
	internal class RootFolder : BaseFolder
	{
		PIMSource Source;
		IMAPISession Session;
		/// <summary>
		/// Holds an IMAPIAddressBook or an IMAPIStore; stays null when a non-default store fails to
		/// open, which makes Available false and Folders empty.
		/// </summary>
		IMAPIObject Object;

		/// <summary>
		/// The IPM subtree entry ID for a store; it stays null for the address book, and IsRoot
		/// relies on that.
		/// </summary>
		byte[] EntryID;
		FolderScope Scope;
		
		string DisplayName = "";
		string TopLevelFolderID;
		

		byte[] GraveyardEntryID;
		/// <summary>
		/// Maps an advise key to its AdviseSink; Advise and Ignore lock its SyncRoot.
		/// </summary>
		Hashtable AdviseTable = new Hashtable();

		public RootFolder( PIMSource source, IMAPISession session )
		{
			Source = source;
			Session = session;
			
			Object = Session.OpenAddressBook();
			// Scope is not set here, so the address book keeps the enum's default value.
			ID = BuildID( "AddressBook" );
			DisplayName = LabelStrings.AddressBooks;

			Tools.WalkTree( this );
		}

		public RootFolder( PIMSource source, IMAPISession session, byte[] storeid, string name, bool def )
		{
			Source = source;
			Session = session;
			// The ID is built before the store is opened, and BuildID opens storeid through the
			// session to get its long form.
			ID = BuildID( "Store", storeid );
			DisplayName = name;
			Scope = def ? FolderScope.Personal : FolderScope.Shared;

			try
			{
				IMAPIStore store = Session.OpenStore( storeid );
				// Object is set before the property read, so a failing GetProps still leaves the
				// store available, but without a subtree or wastebasket ID.
				Object = store;

				TagCollection itags = new TagCollection();
				itags.Add( MAPITag.PR_IPM_SUBTREE_ENTRYID );
				itags.Add( MAPITag.PR_DISPLAY_NAME );
				itags.Add( MAPITag.PR_IPM_WASTEBASKET_ENTRYID );

				MAPICell[] id = store.GetProps( itags.ToArray() );
				Tools.Sort( id );
				EntryID = (byte[])Tools.Find( id, MAPITag.PR_IPM_SUBTREE_ENTRYID, null );
				GraveyardEntryID = (byte[])Tools.Find( id, MAPITag.PR_IPM_WASTEBASKET_ENTRYID, null );
				TopLevelFolderID = BuildID( "Folder", EntryID );
			}
			catch( MAPIException e )
			{
				// A failure on the default store propagates to the caller, while any other store
				// is logged and left partly initialized.
				if( def )
					throw;
				else
					Tools.Log( e );
			}
		}

		/// <summary>
		/// There is one sink per advise key; Handlers is the multicast list that shares one MAPI
		/// subscription, and Ticket is what Ignore later cancels.
		/// </summary>
		class AdviseSink : IMAPIAdviseSink
		{
			public RootFolder Root;
			public string ID;
			public object Ticket;
			public ItemChangedEventHandler Handlers;

			public int OnNotify( object info )
			{
				// A payload that is not a MAPIObjectEventInfo arrives as null and is ignored.
				return Root.OnNotify( this, info as MAPIObjectEventInfo );
			}
		}

		/// <summary>
		/// Always returns 0. A deleted entry can no longer be opened, so it is reported as a decoy
		/// item carrying the sink's key. Any other event reopens the entry and reads the full tag
		/// set, and a MAPI failure is logged and raises nothing.
		/// </summary>
		int OnNotify( AdviseSink sink, MAPIObjectEventInfo info )
		{
			if( info == null )
				return 0;

			if( info.Code == MAPIObjectEventCode.Deleted )
			{
				IAddressBookItem deleted = new DecoyAddressBookItem( this, sink.ID );
				Events.RaiseAsync( sink.Handlers, Source, new ItemChangedEventArgs(deleted) );
				return 0;
			}

			IMAPIProp p = null;
			try
			{
				p = (IMAPIProp)Session.OpenEntry( info.EntryID, typeof(IMAPIProp) );
				int[] tags;
				TagMap map;
				GetInterestingTags( p, false, out tags, out map );

				MAPICell[] cells = p.GetProps( tags );
				Tools.Translate( cells, map );
				Tools.Sort( cells );

				IAddressBookItem item = new AddressBookItem( this, cells );
				Events.RaiseAsync( sink.Handlers, Source, new ItemChangedEventArgs(item) );
			}
			catch( MAPIException e )
			{
				Tools.Log( e );
			}
			finally{ Tools.Dispose( p );	}

			return 0;
		}

		/// <summary>
		/// The map starts empty, so its indexer hands every tag back unchanged unless the source
		/// supports custom tags for this kind of object. The tag array is taken only after
		/// GetCustomTags has received col, so any tags it adds are also fetched. The create flag is
		/// true only when called from GetContentsTable.
		/// </summary>
		private void GetInterestingTags( IMAPIProp prop, bool create, out int[] tags, out TagMap map )
		{
			TagCollection col = Tools.GetInterestingTags();
			map = new TagMap(0);

			if( Object is IMAPIAddressBook && Source.GetSupport(SupportMode.AddressBookCustomTags) )
				map = Tools.GetCustomTags( col, prop, create );
			if( Object is IMAPIStore && Source.GetSupport(SupportMode.MessageStoreCustomTags) )
				map = Tools.GetCustomTags( col, prop, create );
			tags = col.ToArray();
		}

		public override bool Available
		{
			get
			{
				return Object != null;
			}
		}

		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override ICollection Folders
		{
			get
			{
				// The address book lists from its root container (null entry ID), and a store
				// lists from its IPM subtree.
				if( Object is IMAPIAddressBook )
					return new FolderCollection( this, null );
				else if( Object is IMAPIStore )
					return new FolderCollection( this, EntryID );
				else
					return new IFolder[0];
			}
		}

		public override FolderScope FolderScope
		{
			get
			{
				return Scope;
			}
		}

		public override FolderType FolderType
		{
			get
			{
				if( Object is IMAPIAddressBook )
					return FolderType.AddressBook;
				else
					return FolderType.General;
			}
		}

		public override ICollection Items
		{
			get
			{
				return new IItem[0];
			}
		}

		public override string Name
		{
			get
			{
				if( Object is IMAPIAddressBook )
					return LabelStrings.AddressBooks;
				else
					return DisplayName;
			}
		}
		
		public override IFolder Parent
		{
			get
			{
				// Every root reports the source's well-known root folder as its parent.
				return (IFolder)Source.GetObject( WellKnownObject.RootFolder );
			}
		}

		/// <summary>
		/// Returns the input unchanged when it is null, empty or has a zero first byte; otherwise
		/// it opens the entry and returns its own PR_ENTRYID. It returns null if MAPI fails.
		/// </summary>
		public byte[] GetLongID( byte[] entryid )
		{
			if( entryid == null || entryid.Length <= 0 || entryid[0] == 0 )
				return entryid;

			IMAPIProp p = null;
			try
			{
				p = (IMAPIProp)Session.OpenEntry( entryid, typeof(IMAPIProp) );

				TagCollection tags = new TagCollection();
				tags.Add( MAPITag.PR_ENTRYID );
				MAPICell[] cells = p.GetProps( tags.ToArray() );

				entryid = (byte[])cells[0].Value;
			}
			catch( MAPIException e )
			{
				Tools.Log( e );
				entryid = null;
			}
			finally{ Tools.Dispose( p );	}

			return entryid;
		}

		public static string BuildID( string type )
		{
			return PIMID.BuildID( "outlook", type );
		}

		/// <summary>
		/// Each call may open the entry through GetLongID. If no long ID is found, the ID ends in
		/// "Decoy"; for example, type "Folder" with a failed lookup gives PIMID.BuildID("outlook",
		/// "Folder/Decoy").
		/// </summary>
		public string BuildID( string type, byte[] entryid )
		{
			entryid = GetLongID( entryid );
			string id;
			if( entryid != null )
				id = type + "/" + Tools.EncodeBinary( entryid );
			else
				id = type + "/Decoy";

			return PIMID.BuildID( "outlook", id );
		}

		public string BuildID( object item, byte[] entryid )
		{
			string type = "Unknown";
			if( item is IItem )
				type = "Item";
			// This test comes second, so an object that is both an item and a folder is labelled
			// "Folder".
			if( item is IFolder )
				type = "Folder";

			return BuildID( type, entryid );
		}

		/// <summary>
		/// The address book returns subfolders only when the flags include SubContainers, and a
		/// store always returns them. Any other object gives an empty array.
		/// </summary>
		public ICollection GetFolders( byte[] entryid, MAPIContainerFlags flags )
		{
			if( Object is IMAPIAddressBook && (flags & MAPIContainerFlags.SubContainers) != 0 )
				return new FolderCollection( this, entryid );
			if( Object is IMAPIStore )
				return new FolderCollection( this, entryid );
			return new object[0];
		}

		public ICollection GetContents( byte[] entryid, MAPIContainerFlags flags )
		{
			// Address book containers expose contents only when they hold recipients.
			if( Object is IMAPIAddressBook && (flags & MAPIContainerFlags.Recipients) != 0 )
				return new ItemCollection( this, entryid );
			if( Object is IMAPIStore )
				return new ItemCollection( this, entryid );
			return new IItem[0];
		}

		/// <summary>
		/// False whenever either ID is unknown, including for the address book, which never reads a
		/// wastebasket.
		/// </summary>
		public bool IsGraveyard( byte[] entryid )
		{
			if( entryid == null || GraveyardEntryID == null )
				return false;

			return Session.CompareEntryIDs( entryid, GraveyardEntryID );
		}

		public bool IsRoot( byte[] entryid )
		{
			// When either side is null, the entry counts as the root only if both are null, as
			// with the address book's root container.
			if( entryid == null || EntryID == null )
				return (entryid == null && EntryID == null);

			return Session.CompareEntryIDs( entryid, EntryID );
		}

		public FolderType GetFolderType( byte[] entryid )
		{
			if( Object is IMAPIAddressBook )
				return FolderType.AddressBook;

			// The wastebasket is tested before the root, and any other entry in a store counts as
			// a mailbox.
			if( IsGraveyard( entryid ) )
				return FolderType.Graveyard;

			if( IsRoot( entryid ) )
				return FolderType.General;

			return FolderType.Mailbox;
		}

		public object GetObject( IMAPIProp prop )
		{
			int[] tags;
			TagMap map;
			GetInterestingTags( prop, false, out tags, out map );

			MAPICell[] cells = prop.GetProps( tags );
			Tools.Translate( cells, map );
			Tools.Sort( cells );
			return Tools.GetItem( this, cells );
		}

		public IFolder GetFolder( byte[] entryid )
		{
			if( entryid == null )
				return this;

			IMAPIProp p = null;
			try
			{
				// An ID equal to the IPM subtree maps back to this root rather than to a new
				// Folder. A MAPI failure falls through to a DecoyFolder.
				if( Session.CompareEntryIDs( entryid, EntryID ) )
					return this;

				p = (IMAPIProp)Session.OpenEntry( entryid, typeof(IMAPIProp) );
				MAPICell[] cells = p.GetProps( Tools.StandardTags );
				Tools.Sort( cells );
				return new Folder( this, cells );
			}
			catch( MAPIException e )
			{
				Tools.Log( e );
			}
			finally{ Tools.Dispose( p );	}
			
			return new DecoyFolder();
		}

		public string StoreID
		{
			get
			{
				return ID;
			}
		}

		public string FolderID
		{
			get
			{
				return TopLevelFolderID;
			}
		}

		public FolderScope GetScope( byte[] storeid )
		{
			// Address book entries take the scope of the store they name, if the source knows that
			// store.
			if( Object is IMAPIAddressBook && storeid != null )
			{
				RootFolder store = Source.GetStore( storeid );
				if( store != null )
					return store.Scope;
			}

			return Scope;
		}

		public Contacts.IEmail GetOriginator( byte[] entryid )
		{
			// A null ID gives null. A failed open, or cells without a recipient, give an empty
			// Email instead.
			if( entryid == null )
				return null;

			IMAPIProp p = null;
			try
			{
				p = (IMAPIProp)Session.OpenEntry( entryid, typeof(IMAPIProp) );

				// Unlike GetObject, these cells are not passed through a TagMap.
				int[] tags = Tools.GetInterestingTags().ToArray();
				MAPICell[] cells = p.GetProps( tags );
				Tools.Sort( cells );

				Contacts.IEmail email = Tools.GetRecipient( cells );
				if( email != null )
					return email;
			}
			catch( MAPIException e )
			{
				Tools.Log( e );
			}
			finally{ Tools.Dispose( p );	}

			return new SyriFen.Contacts.Email();
		}

		public Contacts.IEmail[] GetRecipients( byte[] entryid )
		{
			if( entryid == null )
				return new Contacts.IEmail[0];

			IMAPIMessage msg = null;
			IMAPITable table = null;
			try
			{
				msg = (IMAPIMessage)Session.OpenEntry( entryid, typeof(IMAPIMessage) );
				table = msg.GetRecipientTable();
				
				int[] tags = Tools.GetInterestingTags().ToArray();
				table.SetColumns( tags );
				ArrayList arr = new ArrayList( table.GetRowCount() );

				// Rows that Tools.GetRecipient cannot turn into an address are skipped. Any MAPI
				// failure gives an empty array instead of a partial one.
				foreach( MAPIRow row in new RowEnumerator( table ) )
				{
					Contacts.IEmail email = Tools.GetRecipient( row.Cells );
					if( email != null )
						arr.Add( email );
				}

				return (Contacts.IEmail[])arr.ToArray( typeof(Contacts.IEmail) );
			}
			catch( MAPIException e )
			{
				Tools.Log( e );
			}
			finally{ Tools.Dispose( msg, table ); }

			return new Contacts.IEmail[0];
		}

		public bool Display( byte[] entryid )
		{
			try
			{
				// Both viewers need the long ID, so a short ID that cannot be resolved stops here
				// with a warning.
				entryid = GetLongID( entryid );
				if( entryid == null )
				{
					Tools.Warn( "The long form of the entryid could not be acquired." );
					return false;
				}

				if( Object is IMAPIAddressBook )
				{
					MAPIViewer viewer = new DetailsViewer( Object as IMAPIAddressBook, entryid );
					MAPIViewer.View( viewer );
				}

				if( Object is IMAPIStore )
				{
					// A store item is shown through OutlookTools with the active profile, and this
					// needs the ID of the store that holds the entry.
					byte[] storeid = Tools.GetStoreID( Session, entryid );
					if( storeid != null )
						OutlookTools.DisplayItem( ((IOutlookExPIMSource)Source).ActiveProfile, Tools.EncodeBinary( entryid ), Tools.EncodeBinary( storeid ) );
					else
					{
						Tools.Warn( "Could not get the StoreID for this item." );
						return false;
					}
				}
				
				return true;
			}
			catch( System.Runtime.InteropServices.COMException e )
			{
				Tools.Log( e );
			}
			catch( MAPIException e )
			{
				Tools.Log( e );
			}

			return false;
		}

		class DetailsViewer : MAPIViewer
		{
			IMAPIAddressBook ab;
			byte[] id;

			public DetailsViewer( IMAPIAddressBook ab, byte[] id )
			{
				this.ab = ab;
				this.id = id;
			}

			/// <summary>
			/// Runs the address book details dialog when MAPIViewer.View invokes it; MAPI errors
			/// are logged and a NullReferenceException is dropped.
			/// </summary>
			public override void Invoke()
			{
				try
				{
					ab.Details( id );
				}
				catch( MAPIException e )
				{
					Tools.Log( e );
				}
				catch( NullReferenceException )
				{
				}
			}
		}

		/// <summary>
		/// Unlike most members, these counts let exceptions reach the caller; the container and the
		/// table are released either way.
		/// </summary>
		public int GetContentsCount( byte[] id )
		{
			IMAPIContainer container = null;
			IMAPITable table = null;
			try
			{
				container = (IMAPIContainer)Session.OpenEntry( id, typeof(IMAPIContainer) );
				table = container.GetContentsTable();
				return table.GetRowCount();
			}
			finally{ Tools.Dispose( container, table ); }
		}

		public int GetHierarchyCount( byte[] id )
		{
			IMAPIContainer container = null;
			IMAPITable table = null;
			try
			{
				IMAPIAddressBook ab = Object as IMAPIAddressBook;
				// A null ID on the address book opens its root container through the address book
				// itself, not the session.
				if( ab != null && id == null )
					container = (IMAPIContainer)ab.OpenEntry( null, typeof(IMAPIContainer) );
				else
					container = (IMAPIContainer)Session.OpenEntry( id, typeof(IMAPIContainer) );

				table = container.GetHierarchyTable();
				return table.GetRowCount();
			}
			finally{ Tools.Dispose( container, table ); }
		}

		/// <summary>
		/// The caller owns the returned table. Only the container is released on success, and the
		/// table is released only when something throws. Columns follow the fetch mode:
		/// MultipleComplete fetches the interesting tags and builds a custom map that may create
		/// tags, and SingleComplete fetches the standard tags only. Any other mode returns a null
		/// table and a null map.
		/// </summary>
		public IMAPITable GetContentsTable( byte[] id, out TagMap map )
		{
			IMAPIContainer container = null;
			IMAPITable table = null;
			try
			{
				container = (IMAPIContainer)Session.OpenEntry( id, typeof(IMAPIContainer) );

				int[] tags;
				switch( Source.GetFetchMode() )
				{
				case FetchMode.MultipleComplete:
					GetInterestingTags( container, true, out tags, out map );
					break;
				case FetchMode.SingleComplete:
					tags = Tools.StandardTags;
					map = null;
					break;
				default:
					map = null;
					return null;
				}

				table = container.GetContentsTable();
				table.SetColumns( tags );
				return table;
			}
			catch
			{
				Tools.Dispose( table );
				throw;
			}
			finally
			{
				Tools.Dispose( container );
			}
		}

		public object GetCompleteItem( MAPICell[] cells )
		{
			// Rows without an entry ID cannot be reopened and become a DecoyItem, as does any MAPI
			// failure.
			byte[] id = (byte[])Tools.Find( cells, MAPITag.PR_ENTRYID, null );
			if( id == null )
				return new DecoyItem();

			IMAPIProp prop = null;
			try
			{
				prop = (IMAPIProp)Session.OpenEntry( id );

				int[] tags;
				TagMap map;
				GetInterestingTags( prop, false, out tags, out map );
				
				cells = prop.GetProps( tags );
				Tools.Translate( cells, map );
				Tools.Sort( cells );
				return Tools.GetItem( this, cells );
			}
			catch( MAPIException e )
			{
				Tools.Log( e );
			}
			finally	{ Tools.Dispose( prop );	}

			return new DecoyItem();
		}

		/// <summary>
		/// The fetch mode has to match the one GetContentsTable used to build the map and columns.
		/// MultipleComplete rows already hold every tag, while SingleComplete rows hold only
		/// standard tags, so each item is opened again.
		/// </summary>
		public object TranslateItem( MAPICell[] cells, TagMap map )
		{
			switch( Source.GetFetchMode() )
			{
			case FetchMode.MultipleComplete:
				Tools.Translate( cells, map );
				Tools.Sort( cells );
				return Tools.GetItem( this, cells );
			case FetchMode.SingleComplete:
				Tools.Sort( cells );
				return GetCompleteItem( cells ); 
			default:
				Tools.Sort( cells );
				return new DecoyItem();
			}
		}

		public IMAPITable GetHierarchyTable( byte[] id )
		{
			IMAPIContainer container = null;
			IMAPITable table = null;
			try
			{
				IMAPIAddressBook ab = Object as IMAPIAddressBook;
				if( ab != null && id == null )
					container = (IMAPIContainer)ab.OpenEntry( null, typeof(IMAPIContainer) );
				else
					container = (IMAPIContainer)Session.OpenEntry( id, typeof(IMAPIContainer) );

				table = container.GetHierarchyTable();
				table.SetColumns( Tools.StandardTags );
				return table;
			}
			catch
			{
				Tools.Dispose( table );
				throw;
			}
			finally
			{
				Tools.Dispose( container );
			}
		}

		public void Advise( string key, byte[] entryid, ItemChangedEventHandler handler )
		{
			// The first handler for a key creates the sink. Only a store subscribes for changes,
			// so address book sinks never get a ticket or any notification. The sink is stored
			// even when Advise fails, and later handlers for that key join it without a
			// subscription.
			lock( AdviseTable.SyncRoot )
			{
				AdviseSink sink = (AdviseSink)AdviseTable[key];
				if( sink == null )
				{
					sink = new AdviseSink();
					sink.Root = this;
					sink.ID = key;
					sink.Ticket = null;
				
					if( Object is IMAPIStore )
					{
						try
						{
							sink.Ticket = Session.Advise( entryid, sink, MAPIObjectEventCode.Created | MAPIObjectEventCode.Deleted | MAPIObjectEventCode.Modified | MAPIObjectEventCode.Moved | MAPIObjectEventCode.Copied );
							Tools.Dispose( Session.OpenEntry( entryid ) );
						}
						catch( MAPIException e )
						{
							Tools.Log( e );
						}
					}
					AdviseTable[key] =  sink;
				}
				sink.Handlers += handler;
			}
		}

		public void Ignore( string key, ItemChangedEventHandler handler )
		{
			lock( AdviseTable.SyncRoot )
			{
				AdviseSink sink = (AdviseSink)AdviseTable[key];
				if( sink == null )
					return;
				
				// Once the last handler is removed, the sink leaves the table and its
				// subscription, if any, is cancelled. A later Advise with the same key starts a
				// new subscription.
				sink.Handlers -= handler;
				if( sink.Handlers == null )
				{
					AdviseTable.Remove( key );
					if( sink.Ticket != null )
					{
						try
						{
							Session.Cancel( sink.Ticket );
						}
						catch( MAPIException e )
						{
							Tools.Log( e );
						}
					}
				}
			}
		}

		/// <summary>
		/// Sinks still in AdviseTable are not cancelled here.
		/// </summary>
		public void Dispose()
		{
			Tools.Dispose( Object );
		}
	}
}
