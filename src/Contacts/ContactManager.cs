using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

using SyriFen.Application;
using SyriFen.Database;
using SyriFen.Utilities;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Implementation of IContactManager, the interface for a contact database.
	/// </summary>
	[CLSCompliant( false )]
	public class ContactManager : IContactManager
	{
		#region Public Interface

		#region Constructors

		// locking container object for synchronization
		private readonly object lockingObject = new object();
		private DateTime lastDateTimeNow = DateTime.Now;

		// foreignKey column size
		private int foreignKeySize = 255;

		// characters that must be escaped in an Access LIKE expression
		private const string AccessSpecialCharacters = "[^.$()|*+?{%_";

		// in-memory cache of groups and contacts
		private readonly Hashtable allGroups;
		private readonly Hashtable allContacts;

		private readonly IGroup RootGroup;
		public readonly int RootGroupID;

		private bool loading;
		private OleDbConnection startupConn;
		private DateTime lastUpdate;
		private int lastUpdateInDB;
		private bool reloading;
		private int accountId;

		/// <summary>
		/// Creates an instance of the <see cref="ContactManager"/> class.
		/// </summary>
		/// <param name="dbSettings">DB settings</param>
		public ContactManager( DbSettings dbSettings )
		{
			// initialize to force other instances to reload their data
			this.lastUpdate = this.lastDateTimeNow;

			// RootGroupID is not assigned anywhere, so the readonly field keeps its default of 0.
			// The root group, and every "null means root" path, therefore uses ID 0.
			this.RootGroup = new Group( this.RootGroupID , "" );
			this.allGroups = new Hashtable();
			this.allContacts = new Hashtable();

			this.Initialize( dbSettings );
		}

		#endregion

		#region Events

		private PIMChangedEventHandler pimChanged;

		/// <summary>
		/// A delegate called whenever changes occur to the contacts in the PIM.
		/// </summary>
		public event PIMChangedEventHandler PIMChanged
		{
			// Synchronized accessors lock on this instance, not on lockingObject. Shutdown also
			// locks on this.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add { this.pimChanged += value; }

			[MethodImpl( MethodImplOptions.Synchronized )]
			remove { this.pimChanged -= value; }
		}

		/// <summary>
		/// Raises the PIMChanged event.
		/// </summary>
		/// <param name="e">A PIMChangedEventArgs that contains the event data.</param>
		protected virtual void OnPIMChanged( PIMChangedEventArgs e )
		{
			if ( this.pimChanged != null )
				Events.RaiseAsync( this.pimChanged, this, e);
		}

		#endregion

		#region ForeignKeySize

		/// <summary>
		/// Returns the current foreignKey size to use.  
		/// This method exists for use with the unit tests since
		/// it must set the size to a specific value.
		/// (For regular populationg/usage, this value should *NEVER* 
		/// be changed from its default value).
		/// </summary>
		protected int ForeignKeySize
		{
			get { return this.foreignKeySize; }
			set
			{
				// Only positive sizes are accepted. The size feeds the ForeignKey column
				// definition in CreateContactsTable.
				if ( value <= 0 )
					throw new ArgumentOutOfRangeException( "value" );

				this.foreignKeySize = value;
			}
		}

		#endregion

		#region Last Update Datetime

		/// <summary>
		/// Retrieves the timestamp stored under lastUpdate.
		/// </summary>
		public DateTime LastUpdate
		{
			get
			{
				DateTime lastUpd;
				lock ( this.lockingObject ) { lastUpd = this.lastUpdate; }
				return lastUpd;
			}
		}

		#endregion

		#region SetDatabase

		/// <summary>
		/// Configures the ContactManager to use the specified database settings.
		/// Once set, the ContactManager is immediately available for use.
		/// </summary>
		/// <param name="settings">The settings to use.</param>
		public void SetDatabase( DbSettings settings )
		{
			lock ( this.lockingObject )
			{
				// Shutdown clears started and both caches; without it, Initialize would ignore the
				// new settings.
				this.Shutdown();
				this.Initialize( settings );

				// genesis event
				this.OnPIMChanged( new PIMChangedEventArgs( Operation.ResetDatabase , new int[0], 0 ) );

				// touch no matter what
				this.UpdateLastUpdate();
			}
		}

		#endregion

		#region Groups property

		/// <summary>
		/// Retrieves the list of groups for serialization with Partner initializing.
		/// </summary>
		public ArrayList Groups
		{
			get
			{
				lock ( this.lockingObject )
				{
					if ( this.started )
					{
						// Create an ArrayList and fill it with the groups
						ArrayList grpList = new ArrayList( this.allGroups.Count );

						foreach ( GroupHolder gh in this.allGroups.Values )
							grpList.Add( gh.group );

						return grpList;
					}
					else
						return new ArrayList();
				}
			}
		}

		#endregion

		#region AccountId property

		/// <summary>
		/// The accountId used to create Personal contacts & groups.
		/// </summary>
		public int AccountId
		{
			get
			{
				lock ( this.lockingObject )
				{
					return this.accountId;
				}
			}
			set
			{
				lock ( this.lockingObject )
				{
					this.accountId = value;
					this.OnPIMChanged( new PIMChangedEventArgs( Operation.ChangeAccount, null as int[]) );
				}
			}
		}

		#endregion

		#region GetContactsInGroup

		/// <summary>
		/// Retrieves all contacts contained in the given group, for serialization
		/// with Partner initializing.
		/// </summary>
		/// <param name="group">The group containing the list of contacts.</param>
		/// <returns>An <see cref="ArrayList"/> containing the <see cref=" IContact">IContacts</see>.</returns>
		public ArrayList GetContactsInGroup( IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.TestReload();

					lock (allGroups)
					{
						// get the list of contact ids for the group
						GroupHolder gh = allGroups[ group.ID ] as GroupHolder;
						if ( gh == null )
							return new ArrayList();

						// create an ArrayList with all the contacts
						ArrayList contactList = new ArrayList( gh.contactIds.Count );

						foreach ( int contactId in gh.contactIds )
							contactList.Add( ( (ContactHolder) allContacts[contactId] ).contact );

						return contactList;
					}
				}
				else
					return new ArrayList();
			}
		}

		#endregion

		#region GetPresenceContactsByProviderTypeFromMem

		/// <summary>
		/// Returns all Presence contacts of a given provider type.
		/// </summary>
		/// <param name="type">The PresenceProvider type.</param>
		/// <returns>An array of matching <see cref="IPresenceContact">IPresenceContacts</see>.</returns>
		public IPresenceContact[] GetPresenceContactsByProviderTypeFromMem( PresenceProvider type )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					TestReload();
					return GetMessengersByProviderType( type );
				}
				
				return new IPresenceContact[0];
			}
		}

		#endregion

		#region GetMessengersByProviderType

		private IPresenceContact[] GetMessengersByProviderType( PresenceProvider type )
		{
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				OleDbDataReader rdr = null;
				OleDbCommand cmd = null;

				try
				{
					string strSQL = ContactsSQL.SelectMessengersOfType( type );
					cmd = new OleDbCommand( strSQL, conn );
					rdr = cmd.ExecuteReader();

					ArrayList messengers = new ArrayList();

					while ( rdr.Read() )
						messengers.Add( new PresenceContactBase(
							DbTools.DBStringToString( rdr[ "Label" ] ) , DbTools.DBStringToString( rdr[ "LoginName" ] ) ,
							type , DbTools.DBBoolToBool( rdr[ "Favorite" ] ) ) );

					return messengers.ToArray( typeof ( IPresenceContact ) ) as IPresenceContact[];
				}
				catch ( Exception e )
				{
					Log.LogError( "ContactsService", "Exception while retrieving messengers of type " + Enum.GetName( typeof(PresenceProvider), type ), e );
					throw;
				}
				finally
				{
					if ( rdr != null ) rdr.Close();
					if ( cmd != null ) cmd.Dispose();
				}
			}
		}

		#endregion

		#region GetContactsByIdsFromMem

		/// <summary>
		/// Resolves a list of contact IDs into a list of contacts from already-
		/// cached data.
		/// </summary>
		/// <param name="ids">An array of <c>int</c> IDs for contacts.</param>
		/// <returns>
		/// An array of corresponding contacts.  Non-existent IDs are skipped.
		/// </returns>
		public IContact[] GetContactsByIdsFromMem( int[] ids )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.TestReload();

					ArrayList contacts = new ArrayList( ids.Length );

					for ( int i = 0 ; i < ids.Length ; i++ )
					{
						int id = ids[ i ];

						if ( this.allContacts[ id ] != null )
						{
							ContactHolder contactHolder = this.allContacts[ id ] as ContactHolder;

							if ( contactHolder != null && contactHolder.contact != null )
								contacts.Add( contactHolder.contact );
						}
					}

					return ( contacts.ToArray( typeof( IContact ) ) as IContact[] );
				}

				return new IContact[ 0 ];
			}
		}

		#endregion

		#region GetGroupsByIdsFromMem

		/// <summary>
		/// Resolves a list of group IDs into a list of groups from already-
		/// cached data.
		/// </summary>
		/// <param name="ids">An array of <c>int</c> IDs for groups.</param>
		/// <returns>
		/// An array of corresponding groups.  Non-existent IDs are skipped.
		/// </returns>
		public IGroup[] GetGroupsByIdsFromMem( int[] ids )
		{
			lock ( this.lockingObject )
			{
				lock ( this.allGroups )
				{
					ArrayList groups = new ArrayList( ids.Length );

					for ( int i = 0 ; i < ids.Length ; i++ )
					{
						GroupHolder gh = this.allGroups[ ids[ i ] ] as GroupHolder;
						if ( gh != null )
							groups.Add( gh.group );
					}

					return (IGroup[]) groups.ToArray( typeof( IGroup ) );
				}
			}
		}

		#endregion

		#region GetGroupIdsForContact

		/// <summary>
		/// Returns the IDs of the groups the given contact belongs to.
		/// </summary>
		/// <param name="c">The contact.</param>
		public int[] GetGroupIdsForContact( IContact c )
		{
			lock ( this.lockingObject )
			{
				lock ( this.allContacts )
				{
					ContactHolder contactHolder = this.allContacts[ c.ID ] as ContactHolder;
					return (int[]) contactHolder.groupIds.ToArray( typeof( int ) );
				}
			}
		}

		#endregion

		#region GetGroups

		/// <summary>
		/// Retrieves a list of child groups for a given group.
		/// </summary>
		/// <param name="group">
		/// The parent group, or <c>null</c> to specify the root group.
		/// </param>
		public IGroup[] GetGroups( IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					TestReload();
					int groupId = ( group == null ) ? RootGroupID : group.ID;

					GroupHolder gh = this.allGroups[ groupId ] as GroupHolder;
					if ( gh == null )
						return new IGroup[0];

					ArrayList gl = new ArrayList( gh.groupIds.Count );

					foreach ( int sgi in gh.groupIds )
						gl.Add( ( this.allGroups[ sgi ] as GroupHolder ).group );

					// Sort the groups by name before adding them to the result set
					gl.Sort();

					return (IGroup[]) gl.ToArray( typeof ( IGroup ) );
				}

				return new IGroup[ 0 ];
			}
		}

		#endregion

		#region CreateContact

		/// <summary>
		/// Creates a new contact in the database, but does not add the contact to any
		/// group.
		/// </summary>
		/// <param name="contact">The new contact.</param>
		public void CreateContact( IContact contact )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.CreateContacts( new IContact[] { contact } , null, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Creates a new contact in the database, and optionally adds the contact
		/// to a group.
		/// </summary>
		/// <param name="contact">The new contact.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		public void CreateContact( IContact contact , IGroup parentGroup )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.CreateContacts( new IContact[] { contact } , parentGroup, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Creates a new contact in the database, and optionally adds the contact
		/// to a group.
		/// </summary>
		/// <param name="contact">The new contact.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the create action.</param>
		public void CreateContact( IContact contact , IGroup parentGroup, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				// Just use CreateContacts
				if ( this.started )
					this.CreateContacts( new IContact[] { contact } , parentGroup, opContext );
			}
		}

		/// <summary>
		/// Creates multiple new contacts in the database, but does not add these
		/// contacts to any group; each new contact with be added in the default
		/// list <c>CONTACTS</c>.
		/// </summary>
		/// <param name="contacts">The list of new contacts.</param>
		public void CreateContacts( IContact[] contacts )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.CreateContacts( contacts , null , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Creates multiple new contacts in the database, and add them to a group.
		/// </summary>
		/// <param name="contacts">The list of new contacts.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		public void CreateContacts( IContact[] contacts , IGroup parentGroup )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.CreateContacts( contacts , parentGroup , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Creates multiple new contacts in the database, and add them to a group.
		/// </summary>
		/// <param name="contacts">The list of new contacts.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the create action.</param>
		public void CreateContacts( IContact[] contacts , IGroup parentGroup, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.CreateContactsInDB( contacts , parentGroup );
					// The database is written first and the cache second. If the database step
					// throws, the cache and LastUpdate stay unchanged and no event is raised.
					this.AddContactsToMem( contacts , parentGroup, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region UpdateContact

		/// <summary>
		/// Updates a contact in the database.
		/// </summary>
		/// <param name="contact">The contact to update.</param>
		public void UpdateContact( IContact contact )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.UpdateContacts( new IContact[] { contact } , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Updates a contact in the database.
		/// </summary>
		/// <param name="contact">The contact to update.</param>
		public void UpdateContact( IContact contact, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.UpdateContacts( new IContact[] { contact } , opContext );
			}
		}

		/// <summary>
		/// Updates a list of contacts in the database.
		/// </summary>
		/// <param name="contacts">The list of contacts to update.</param>
		public void UpdateContacts( IContact[] contacts )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.UpdateContacts( contacts, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Updates a list of contacts in the database.
		/// </summary>
		/// <param name="contacts">The list of contacts to update.</param>
		/// <param name="opContext">The operational context of the update action.</param>
		public void UpdateContacts( IContact[] contacts , OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.UpdateContactsInDB( contacts );
					this.UpdateContactsInMem( contacts, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region DestroyContacts

		/// <summary>
		/// Removes all contacts that are not members of any group (due to the removal of personal properties from a corporate contact).
		/// </summary>
		public void DeleteContactsWithNoParents()
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					// The cache decides which contacts are unparented; those IDs are then deleted
					// from the database. The event is raised even when the list is empty, but
					// LastUpdate moves only when something was removed.
					int[] ids = this.DeleteUnparentedContactsFromMem();
					this.DestroyContactsImpl( ids );

					// Update the LastUpdate date
					if ( ids.Length > 0 )
						this.UpdateLastUpdate();
				}
			}
		}

		/// <summary>
		/// Removes a contact from the database; the contact will no longer be found
		/// under any group.
		/// </summary>
		/// <param name="contact">The contact to remove.</param>
		public void DestroyContact( IContact contact )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.DestroyContacts( new IContact[] { contact } , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Removes a contact from the database; the contact will no longer be found
		/// under any group.
		/// </summary>
		/// <param name="contact">The contact to remove.</param>
		/// <param name="opContext">The operational context of the destroy action.</param>
		public void DestroyContact( IContact contact, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.DestroyContacts( new IContact[] { contact } , opContext );
			}
		}

		/// <summary>
		/// Removes a list of contacts from the database; the contacts will no longer be
		/// found under any group.
		/// </summary>
		/// <param name="contacts">The list of contacts to remove.</param>
		public void DestroyContacts( IContact[] contacts )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.DestroyContacts( contacts , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Removes a list of contacts from the database; the contacts will no longer be
		/// found under any group.
		/// </summary>
		/// <param name="contacts">The list of contacts to remove.</param>
		/// <param name="opContext">The operational context of the destroy action.</param>
		public void DestroyContacts( IContact[] contacts , OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.DestroyContactsInDB( contacts );
					this.DestroyContactsInMem( contacts, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region AddContactsToGroup

		/// <summary>
		/// Adds an existing contact to a group, so that the contact will appear
		/// under the group.
		/// </summary>
		/// <param name="contact">The existing contact to add to the group.</param>
		/// <param name="group">
		/// The group where the contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		public void AddContactToGroup( IContact contact , IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.AddContactsToGroup( new IContact[] { contact } , group, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Adds an existing contact to a group, so that the contact will appear
		/// under the group.
		/// </summary>
		/// <param name="contact">The existing contact to add to the group.</param>
		/// <param name="group">
		/// The group where the contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Add-to-group action.</param>
		public void AddContactToGroup( IContact contact, IGroup group, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.AddContactsToGroup( new IContact[] { contact } , group, opContext );
			}
		}

		/// <summary>
		/// Adds a list of existing contacts to a group, so that the contacts will
		/// appear under the group.
		/// </summary>
		/// <param name="contacts">The list of existing contacts to add to the group.</param>
		/// <param name="group">
		/// The group where the contacts will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		public void AddContactsToGroup( IContact[] contacts , IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.AddContactsToGroup( contacts , group, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Adds a list of existing contacts to a group, so that the contacts will
		/// appear under the group.
		/// </summary>
		/// <param name="contacts">The list of existing contacts to add to the group.</param>
		/// <param name="group">
		/// The group where the contacts will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Add-to-group action.</param>
		public void AddContactsToGroup( IContact[] contacts , IGroup group, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.AddContactsToGroupInDB( contacts , group );
					this.AddContactsToGroupInMem( contacts, group, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region MoveContacts

		/// <summary>
		/// Moves a contact from a source group to a destination group.
		/// </summary>
		/// <param name="contact">The contact to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		public void MoveContact( IContact contact , IGroup srcGroup , IGroup dstGroup )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.MoveContacts( new IContact[] { contact } , srcGroup , dstGroup, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Moves a contact from a source group to a destination group.
		/// </summary>
		/// <param name="contact">The contact to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Move-to-group action.</param>
		public void MoveContact( IContact contact , IGroup srcGroup , IGroup dstGroup, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.MoveContacts( new IContact[] { contact } , srcGroup , dstGroup, opContext );
			}
		}

		/// <summary>
		/// Moves a list of contacts from a source group to a destination group.
		/// </summary>
		/// <param name="contacts">The list of contacts to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		public void MoveContacts( IContact[] contacts , IGroup srcGroup , IGroup dstGroup )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.MoveContacts( contacts , srcGroup , dstGroup, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Moves a list of contacts from a source group to a destination group.
		/// </summary>
		/// <param name="contacts">The list of contacts to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Move-to-group action.</param>
		public void MoveContacts( IContact[] contacts , IGroup srcGroup , IGroup dstGroup, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.MoveContactsInDB( contacts , srcGroup , dstGroup );
					this.MoveContactsInMem( contacts, srcGroup, dstGroup, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region RemoveContactsFromGroup

		/// <summary>
		/// Removes a contact from a group; the contact will no longer be found under
		/// that group
		/// </summary>
		/// <param name="contact">The contact to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		public void RemoveContactFromGroup( IContact contact , IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.RemoveContactsFromGroup( new IContact[] { contact } , group , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Removes a contact from a group; the contact will no longer be found under
		/// that group
		/// </summary>
		/// <param name="contact">The contact to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Remove-from-group action.</param>
		public void RemoveContactFromGroup( IContact contact , IGroup group, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.RemoveContactsFromGroup( new IContact[] { contact } , group, opContext );
			}
		}

		/// <summary>
		/// Removes a list of contacts from a group; the contact will no longer be found
		/// under that group
		/// </summary>
		/// <param name="contacts">The list of contacts to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		public void RemoveContactsFromGroup( IContact[] contacts , IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.RemoveContactsFromGroup( contacts , group, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Removes a list of contacts from a group; the contact will no longer be found
		/// under that group
		/// </summary>
		/// <param name="contacts">The list of contacts to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Remove-from-group action.</param>
		public void RemoveContactsFromGroup( IContact[] contacts , IGroup group, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.RemoveContactsFromGroupInDB( contacts , group );
					this.RemoveContactsFromGroupInMem( contacts, group, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region CreateGroup

		/// <summary>
		/// Creates a new group and adds it under a specified parent group.
		/// </summary>
		/// <param name="group">The new group to create.</param>
		/// <param name="parentGroup">
		/// The parent group of the new group, or <c>null</c> to specify the root
		/// group.
		/// </param>
		/// <returns>
		/// The new group object which is permanently added to the database.
		/// </returns>
		public IGroup CreateGroup( IGroup group , IGroup parentGroup )
		{
			lock ( this.lockingObject )
			{
				return this.CreateGroup( group , parentGroup , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Creates a new group and adds it under a specified parent group.
		/// </summary>
		/// <param name="group">The new group to create.</param>
		/// <param name="parentGroup">
		/// The parent group of the new group, or <c>null</c> to specify the root
		/// group.
		/// </param>
		/// <returns>
		/// The new group object which is permanently added to the database.
		/// </returns>
		public IGroup CreateGroup( IGroup group , IGroup parentGroup, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				IGroup dbGroup = null;

				if ( this.started )
				{
					dbGroup = this.CreateGroupInDB( group , parentGroup );
					this.CreateGroupInMem( dbGroup , parentGroup, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();

					return dbGroup;
				}

				return null;
			}
		}

		#endregion

		#region UpdateGroup

		/// <summary>
		/// Updates an existing group.
		/// </summary>
		/// <param name="group">
		/// The updated group.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		public void UpdateGroup( IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.UpdateGroup( group, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Updates an existing group.
		/// </summary>
		/// <param name="group">
		/// The updated group.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="opContext">The operational context of the update action.</param>
		public void UpdateGroup( IGroup group , OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.UpdateGroupInDB( group );
					this.UpdateGroupInMem( group, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region MoveGroup

		/// <summary>
		/// Moves a group to another group.
		/// </summary>
		/// <param name="group">
		/// The group to move.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="dstGroup">
		/// The new parent group of <c>group</c>, or <c>null</c> to specify the root
		/// group.
		/// </param>
		public void MoveGroup( IGroup group , IGroup dstGroup )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.MoveGroup( group , dstGroup , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Moves a group to another group.
		/// </summary>
		/// <param name="group">
		/// The group to move.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="dstGroup">
		/// The new parent group of <c>group</c>, or <c>null</c> to specify the root
		/// group.
		/// </param>
		/// <param name="opContext">The operational context of the move action.</param>
		public void MoveGroup( IGroup group , IGroup dstGroup, OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					this.MoveGroupInDB( group , dstGroup );
					this.MoveGroupInMem( group , dstGroup, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region DestroyGroup

		/// <summary>
		/// Removes a group; the group will no longer be found under any parent group.
		/// Nothing will happen if the group being removed does not exist.
		/// </summary>
		/// <param name="group">
		/// The group to remove.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		public void DestroyGroup( IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.DestroyGroups( new IGroup[] { group } , OperationContext.DontCare );
			}
		}

		/// <summary>
		/// Removes a group; the group will no longer be found under any parent group.
		/// Nothing will happen if the group being removed does not exist.
		/// </summary>
		/// <param name="group">
		/// The group to remove.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="opContext">The operational context of the destroy action.</param>
		public void DestroyGroup( IGroup group , OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.DestroyGroups( new IGroup[] { group } , opContext );
			}
		}

		/// <summary>
		/// Removes a list of groups; the groups will no longer be found under any
		/// parent group.
		/// </summary>
		/// <param name="groups">
		/// The list of groups to remove.  The <c>GroupId</c> of this group must be
		/// that of an existing group.
		/// </param>
		public void DestroyGroups( IGroup[] groups )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
					this.DestroyGroups( groups , OperationContext.DontCare );

			}
		}

		/// <summary>
		/// Removes a list of groups; the groups will no longer be found under any
		/// parent group.
		/// </summary>
		/// <param name="groups">
		/// The list of groups to remove.  The <c>GroupId</c> of this group must be
		/// that of an existing group.
		/// </param>
		/// <param name="opContext">The operational context of the destroy action.</param>
		public void DestroyGroups( IGroup[] groups , OperationContext opContext )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					IGroup[] groupsDestroyed = this.DestroyGroupsInDB( groups );
					this.DestroyGroupsInMem( groupsDestroyed, opContext );

					// Update the LastUpdate date
					this.UpdateLastUpdate();
				}
			}
		}

		#endregion

		#region GetContacts

		/// <summary>
		/// Retrieves a list of contacts that match the given filter.
		/// </summary>
		/// <param name="filter">The filter used to narrow the search results.</param>
		public IContact[] GetContacts( IContactFilter filter )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					IContact[] cts = null;

					// While loading, the full database rows are returned as they are. Otherwise
					// the query returns only IDs, and the cached instances are returned in their
					// place; every returned ID must already be cached.
					cts = this.GetContactsInDB( filter , this.loading );

					if ( this.loading )
						return cts;

					// Look up the contacts in the memory table
					this.TestReload();
					return this.GetContactsInMem( cts );
				}
				return new IContact[ 0 ];
			}
		}

		/// <summary>
		/// Retrieves a list of contacts that contains favorite phone numbers.
		/// </summary>
		public IContact[] GetFavoriteContacts()
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					// Reload if necessary
					this.TestReload();

					IContact[] cts = null;

					lock ( this.lockingObject )
					{
						cts = GetContactsIdsBySQL( ContactsSQL.SelectFavoritesContacts( this.accountId ) );
						return this.GetContactsInMem( cts );
					}
				}
				return new IContact[ 0 ];
			}
		}

		/// <summary>
		/// Retrieves a list of contacts that match the provided Messenger login name.
		/// </summary>
		/// <param name="name">The login name of the Messenger contact.</param>
		public IContact[] GetContactsByMessengerLoginName( string name )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					// Reload if necessary
					this.TestReload();

					int[] contactIds = this.GetContactIdsByMessengerLoginName( name );
					// null, rather than an empty array, means no messenger row matched the name.
					return ( contactIds == null ? null : this.GetContactsByIdsFromMem( contactIds ) );
				}
				return null;
			}
		}

		/// <summary>
		/// Determines if a contact is in the personal group.
		/// </summary>
		/// <param name="contact">The contact.</param>
		public bool IsContactInPersonalGroup( IContact contact )
		{
			lock ( this.lockingObject )
			{
				if ( this.started )
				{
					TestReload();

					// Find the contact in the in-memory list
					bool found = false;
					ContactHolder contactHolder = this.allContacts[ contact.ID ] as ContactHolder;
					
					if ( contactHolder == null )
						return false;

					foreach ( int groupId in contactHolder.groupIds )
					{
						GroupHolder gh = this.allGroups[ groupId ] as GroupHolder;

						if ( gh.group.GroupType == GroupType.Personal )
						{
							found = true;
							break;
						}
					}

					return found;
				}

				return false;
			}
		}

		#endregion

		#region GetParentGroupId

		/// <summary>
		/// Returns the ID of the parent group of the given group, or -1 if the
		/// group does not exist.
		/// </summary>
		/// <param name="group">The group.</param>
		public int GetParentGroupId( IGroup group )
		{
			lock ( this.lockingObject )
			{
				if ( group == null )
					throw new ArgumentNullException( "group" );

				GroupValidator.ValidateGroupID( group );

				IGroup grp;
				int parentGroupId;
				if ( this.GetGroupFields( group.ID , out grp , out parentGroupId ) == false )
					return -1;

				return parentGroupId;
			}
		}

		#endregion

		#endregion

		#region Implementation

		/// <summary>
		/// Initializes the contact service using the database connection string
		/// found in settings.  If the string is empty or invalid, then start up
		/// and retrieval calls will fail accordingly.
		/// </summary>
		/// <param name="dbSettings">The DB settings.</param>
		private void Initialize( DbSettings dbSettings )
		{
			// Does nothing while already started. SetDatabase calls Shutdown first so that this
			// runs with the new settings.
			if ( this.started == false )
			{
				this.dbSettings = dbSettings;
				Console.WriteLine( this.dbSettings.Path );

				if ( this.dbSettings.TestSettings() == true )
				{
					Console.WriteLine( "settings tested successfully" );
					// started is set before the tables are built because Reload and the query
					// helpers check it. Any failure below resets it, leaving the manager inert:
					// public calls return empty results or do nothing.
					this.started = true;
					
					try
					{
						this.CreateTables( this.dbSettings );
						// Opens and immediately disposes a connection so an unreachable database
						// throws here, into the catch, before any loading starts.
						using ( DbTools.OpenDatabaseConnection( this.dbSettings ) ) { }
						this.InitLastUpdateInDB();
						// During Reload, GetContactsBySQL, GetContactsIdsBySQL and GetGroupsFromDB
						// reuse this one connection and do not dispose it. It is closed and
						// cleared once loading finishes, and they go back to opening their own
						// connections.
						this.startupConn = DbTools.OpenDatabaseConnection( this.dbSettings );
						this.Reload();
						this.startupConn.Close();
						this.startupConn.Dispose();
						this.startupConn = null;
					}
					catch ( Exception e )
					{
						Log.LogError( "ContactsService" , "Error occurred initializing Contact Service" , e );
						this.started = false;
					}
				}
			}
		}

		/// <summary>
		/// Shuts down and releases any resources used by the contact manager
		/// because the database is about to change.
		/// </summary>
		private void Shutdown()
		{
			lock ( this )
			{
				if ( this.started )
				{
					this.started = false;
					this.allContacts.Clear();
					this.allGroups.Clear();
				}
			}
		}

		#region Reload

		/// <summary>
		/// Clears out any existing contacts and groups, and rebuilds them
		/// from the database.
		/// </summary>
		public void Reload()
		{
			lock ( this.lockingObject )
			{
				if ( this.started == true && this.reloading == false )
				{

					// The reloading flag blocks re-entry. LoadContacts calls GetContacts, which
					// calls TestReload, which could call Reload again while the caches are half
					// built.
					this.reloading = true;
					try
					{
						this.allContacts.Clear();
						this.allGroups.Clear();

						// Initialize the starting ID
						IDMaker.Initialize( this.dbSettings );

						// Construct the root group
						GroupHolder gh = new GroupHolder( this.RootGroup );
						// The root entry must be in allGroups before LoadGroups runs, since child
						// groups are attached under it and later lookups by RootGroupID expect it.
						this.allGroups.Add( RootGroupID , gh );

						// Groups load before contacts because LoadContacts walks allGroups to rebuild
						// the membership lists.
						this.LoadGroups( gh );
						this.LoadContacts();
					}
					finally
					{
						this.reloading = false;
					}
				}
			}
		}

		/// <summary>
		/// Recursively loads the child groups of the given group holder.
		/// </summary>
		private void LoadGroups( GroupHolder nodeGroupHolder )
		{
			IGroup[] childGroups = this.GetGroupsFromDB( nodeGroupHolder.group );

			foreach ( IGroup childGroup in childGroups )
			{
				if ( nodeGroupHolder != null )
					nodeGroupHolder.groupIds.Add( childGroup.ID );

				GroupHolder gh = new GroupHolder( childGroup );
				this.allGroups.Add( childGroup.ID , gh );
				this.LoadGroups( gh );
			}
		}

		/// <summary>
		/// Loads all contacts and their group memberships.
		/// </summary>
		private void LoadContacts()
		{
			// The first pass runs with loading = true, so GetContactsInDB returns fully populated
			// contacts straight from the database. These become the cached instances.
			this.loading = true;
			IContactFilter filter = new ContactFilter();
			IContact[] contacts = this.GetContactsInDB( filter , this.loading );

			foreach ( IContact contact in contacts )
				this.allContacts.Add( contact.ID , new ContactHolder( contact ) );

			// loading is cleared before the per-group pass. GetContacts then returns cached
			// instances, resolved through ID-only queries. Every ID a group query returns must
			// already be in allContacts, or the cast below throws.
			this.loading = false;

			foreach ( GroupHolder gh in this.allGroups.Values )
			{
				filter.Group = gh.group;
				contacts = this.GetContacts( filter );

				for ( int i = 0 ; i < contacts.Length ; i++ )
				{
					( (ContactHolder) this.allContacts[ contacts[ i ].ID ] ).groupIds.Add( gh.group.ID );
					gh.contactIds.Add( contacts[ i ].ID );
				}
			}
		}

		#endregion

		#region In-Memory Routines

		private void AddContactsToMem( IContact[] contacts , IGroup group , OperationContext operationContext )
		{
			int[] ids = new int[ contacts.Length ];
			int groupId = ( group == null ) ? RootGroupID : group.ID;

			lock ( this.allContacts )
			{
				for ( int i = 0 ; i < contacts.Length ; i++ )
				{
					IContact contact = contacts[ i ];
					ids[ i ] = contact.ID;

					// Contacts without a positive ID are not cached, but their IDs still go into
					// the event.
					if ( contact.ID > 0 )
					{
						this.allContacts[ contact.ID ] = new ContactHolder( contact , groupId );

						if ( this.allGroups[ groupId ] != null )
						{
							GroupHolder gh = this.allGroups[ groupId ] as GroupHolder;
							if ( gh != null )
								gh.contactIds.Add( contact.ID );
						}
					}
				}
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.CreateContact , ids , groupId , operationContext ) );
		}

		private int[] DeleteUnparentedContactsFromMem()
		{
			ArrayList unparented = new ArrayList();

			lock ( this.allContacts )
			{
				foreach ( ContactHolder ch in this.allContacts.Values )
				{
					if ( ch.groupIds.Count == 0 )
						unparented.Add( ch.contact.ID );
				}

				foreach ( int contactId in unparented )
					this.allContacts.Remove( contactId );
			}

			int[] ids = (int[]) unparented.ToArray( typeof( int ) );
			this.OnPIMChanged( new PIMChangedEventArgs( Operation.DestroyContact , ids ) );
			return ids;
		}

		private void DestroyContactsInMem( IContact[] contacts , OperationContext opContext )
		{
			int[] ids = new int[ contacts.Length ];

			lock ( this.allContacts )
			{
				for ( int i = 0 ; i < contacts.Length ; i++ )
				{
					int contactId = contacts[ i ].ID;
					ids[ i ] = contactId;

					ContactHolder ch = this.allContacts[ contactId ] as ContactHolder;
					if ( ch != null )
					{
						foreach ( int groupId in ch.groupIds )
						{
							GroupHolder gh = this.allGroups[ groupId ] as GroupHolder;
							if ( gh != null )
								gh.contactIds.Remove( contactId );
						}
					}

					this.allContacts.Remove( contactId );
				}
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.DestroyContact , ids , opContext ) );
		}

		private void UpdateContactsInMem( IContact[] contacts , OperationContext opContext )
		{
			int[] ids = new int[ contacts.Length ];

			for ( int i = 0 ; i < contacts.Length ; i++ )
			{
				ContactHolder ch = this.allContacts[ contacts[ i ].ID ] as ContactHolder;
				// The cache keeps its own clone, so later changes to the caller's object do not
				// leak into it. When the caller passed the cached instance itself, nothing is
				// copied.
				if ( ch != null && ch.contact != contacts[ i ] )
					ch.contact = (IContact) ( (ICloneable) contacts[ i ] ).Clone();

				ids[ i ] = contacts[ i ].ID;
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.UpdateContact , ids , opContext ) );
		}

		private void AddContactsToGroupInMem( IContact[] contacts , IGroup group , OperationContext opContext )
		{
			int[] ids = new int[ contacts.Length ];
			int groupId = ( group == null ) ? RootGroupID : group.ID;

			lock ( this.allContacts )
			{
				for ( int i = 0 ; i < contacts.Length ; i++ )
				{
					int contactId = contacts[ i ].ID;
					ids[ i ] = contactId;

					ContactHolder ch = this.allContacts[ contactId ] as ContactHolder;
					if ( ch != null && !ch.groupIds.Contains( groupId ) )
					{
						ch.groupIds.Add( groupId );

						GroupHolder gh = this.allGroups[ groupId ] as GroupHolder;
						if ( gh != null )
							gh.contactIds.Add( contactId );
					}
				}
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.AddContact , ids , groupId , opContext ) );
		}

		private void MoveContactsInMem( IContact[] contacts , IGroup srcGroup , IGroup dstGroup , OperationContext opContext )
		{
			int[] ids = new int[ contacts.Length ];
			int srcGroupId = ( srcGroup == null ) ? RootGroupID : srcGroup.ID;
			int dstGroupId = ( dstGroup == null ) ? RootGroupID : dstGroup.ID;

			lock ( this.allContacts )
			{
				for ( int i = 0 ; i < contacts.Length ; i++ )
				{
					int contactId = contacts[ i ].ID;
					ids[ i ] = contactId;

					ContactHolder ch = this.allContacts[ contactId ] as ContactHolder;
					ch.groupIds.Remove( srcGroupId );

					GroupHolder gh = this.allGroups[ srcGroupId ] as GroupHolder;
					gh.contactIds.Remove( contactId );

					if ( !ch.groupIds.Contains( dstGroupId ) )
					{
						ch.groupIds.Add( dstGroupId );
						gh = this.allGroups[ dstGroupId ] as GroupHolder;
						gh.contactIds.Add( contactId );
					}
				}
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.MoveContact , ids , srcGroupId , dstGroupId , opContext ) );
		}

		/// <summary>
		/// Strips all non-corporate phones, emails and messengers from a contact.
		/// </summary>
		private static void RemovePersonalEntries( IContact contact )
		{
			// Keeps only Corporate phones, e-mails and messengers. A default that survives stays
			// the default; otherwise the first kept entry becomes it. If nothing is kept, the
			// collection is set to null and the default is left as it was.
			IPhone defaultPhone = null;
			IEmail defaultEmail = null;
			IPresenceContact defaultMessenger = null;
			ArrayList corporateEntries = new ArrayList( 0 );

			foreach ( IPhone phone in contact.Phones )
			{
				if ( phone.ContactType == ContactType.Corporate )
				{
					corporateEntries.Add( phone );
					if ( phone == contact.DefaultPhone )
						defaultPhone = phone;
				}
			}

			contact.Phones = null;
			if ( corporateEntries.Count > 0 )
			{
				contact.Phones = (IPhone[]) corporateEntries.ToArray( typeof( IPhone ) );
				contact.DefaultPhone = defaultPhone;
				if ( defaultPhone == null )
					contact.DefaultPhone = contact.Phones[ 0 ];
			}
			corporateEntries.Clear();

			foreach ( IEmail email in contact.Emails )
			{
				if ( email.ContactType == ContactType.Corporate )
				{
					corporateEntries.Add( email );
					if ( email == contact.DefaultEmail )
						defaultEmail = email;
				}
			}

			contact.Emails = null;
			if ( corporateEntries.Count > 0 )
			{
				contact.Emails = (IEmail[]) corporateEntries.ToArray( typeof( IEmail ) );
				contact.DefaultEmail = defaultEmail;
				if ( defaultEmail == null )
					contact.DefaultEmail = contact.Emails[ 0 ];
			}
			corporateEntries.Clear();

			foreach ( IPresenceContact messenger in contact.Messengers )
			{
				if ( messenger.ContactType == ContactType.Corporate )
				{
					corporateEntries.Add( messenger );
					if ( messenger == contact.GetDefaultMessenger( messenger.PresenceProvider ) )
						defaultMessenger = messenger;
				}
			}

			contact.Messengers = null;
			if ( corporateEntries.Count > 0 )
			{
				contact.Messengers = (IPresenceContact[]) corporateEntries.ToArray( typeof( IPresenceContact ) );
				if ( defaultMessenger != null )
					contact.SetDefaultMessenger( defaultMessenger );
				else
					contact.SetDefaultMessenger( contact.Messengers[ 0 ] );
			}
		}

		private bool IsContactInPersonalGroup( ContactHolder contactHolder )
		{
			bool found = false;

			foreach ( int groupId in contactHolder.groupIds )
			{
				GroupHolder gh = this.allGroups[ groupId ] as GroupHolder;

				if ( gh.group.GroupType == GroupType.Personal )
				{
					found = true;
					break;
				}
			}

			return found;
		}

		private void RemoveContactsFromGroupInMem( IContact[] contacts , IGroup group , OperationContext opContext )
		{
			int[] ids = new int[ contacts.Length ];
			int groupId = ( group == null ) ? RootGroupID : group.ID;
			ArrayList contactsToUpdate = new ArrayList( 0 );

			lock ( this.allContacts )
			{
				for ( int i = 0 ; i < contacts.Length ; i++ )
				{
					int contactId = contacts[ i ].ID;
					ids[ i ] = contactId;

					ContactHolder ch = this.allContacts[ contactId ] as ContactHolder;
					ch.groupIds.Remove( groupId );

					GroupHolder gh = this.allGroups[ groupId ] as GroupHolder;
					gh.contactIds.Remove( contactId );

					// a corporate contact leaving its last personal group loses its personal entries
					if ( contacts[ i ].ContactType == ContactType.Corporate && group != null && group.GroupType == GroupType.Personal && !this.IsContactInPersonalGroup( ch ) )
					{
						contactsToUpdate.Add( contacts[ i ] );
						RemovePersonalEntries( contacts[ i ] );
					}
				}

				if ( contactsToUpdate.Count > 0 )
					this.UpdateContacts( (IContact[]) contactsToUpdate.ToArray( typeof( IContact ) ) );
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.RemoveContact , ids , groupId , opContext ) );
		}

		private void CreateGroupInMem( IGroup group , IGroup parentGroup , OperationContext opContext )
		{
			int parentGroupId = ( parentGroup == null ) ? RootGroupID : parentGroup.ID;

			lock ( this.allGroups )
			{
				this.allGroups.Add( group.ID , new GroupHolder( group ) );

				GroupHolder parentHolder = this.allGroups[ parentGroupId ] as GroupHolder;
				if ( parentHolder != null )
					parentHolder.groupIds.Add( group.ID );
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.CreateGroup , new int[] { group.ID } , parentGroupId , opContext ) );
		}

		private void DestroyGroupsInMem( IGroup[] groups , OperationContext opContext )
		{
			int[] ids = new int[ groups.Length ];

			for ( int i = 0 ; i < groups.Length ; i++ )
			{
				int groupId = groups[ i ].ID;
				ids[ i ] = groupId;

				lock ( this.allGroups )
				{
					// A group has a single parent, so the search stops at the first holder that
					// lists it.
					foreach ( GroupHolder gh in this.allGroups.Values )
					{
						if ( gh.groupIds.Contains( groupId ) )
						{
							gh.groupIds.Remove( groupId );
							break;
						}
					}

					this.allGroups.Remove( groupId );
				}

				// Destroyed groups are removed from each contact's membership list; the contacts
				// themselves stay cached.
				foreach ( ContactHolder ch in this.allContacts.Values )
				{
					lock ( ch )
					{
						ch.groupIds.Remove( groupId );
					}
				}
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.DestroyGroup , ids , opContext ) );
		}

		private void UpdateGroupInMem( IGroup group , OperationContext opContext )
		{
			lock ( this.allGroups )
			{
				GroupHolder gh = this.allGroups[ group.ID ] as GroupHolder;

				// As with contacts, the cache keeps a clone of the caller's group unless the
				// caller passed the cached instance itself.
				if ( !object.ReferenceEquals( gh.group , group ) )
				{
					ICloneable cloneable = group as ICloneable;
					gh.group = (IGroup) cloneable.Clone();
				}
			}

			this.OnPIMChanged( new PIMChangedEventArgs( Operation.UpdateGroup , new int[] { group.ID } , opContext ) );
		}

		private void MoveGroupInMem( IGroup group , IGroup dstGroup , OperationContext opContext )
		{
			int dstGroupId = ( dstGroup == null ) ? RootGroupID : dstGroup.ID;

			lock ( this.allGroups )
			{
				foreach ( GroupHolder gh in this.allGroups.Values )
				{
					if ( gh.groupIds.Contains( group.ID ) )
					{
						gh.groupIds.Remove( group.ID );
						break;
					}
				}

				( this.allGroups[ dstGroupId ] as GroupHolder ).groupIds.Add( group.ID );
			}

			// The source parent is not tracked here, so -1 is sent as the source group ID.
			this.OnPIMChanged( new PIMChangedEventArgs( Operation.MoveGroup , new int[] { group.ID } , -1 , dstGroupId , opContext ) );
		}

		private IContact[] GetContactsInMem( IContact[] dbContacts )
		{
			if ( dbContacts == null )
				return new IContact[ 0 ];

			IContact[] contacts = new IContact[ dbContacts.Length ];

			lock ( this.allContacts )
			{
				for ( int i = 0 ; i < contacts.Length ; i++ )
				{
					ContactHolder ch = this.allContacts[ dbContacts[ i ].ID ] as ContactHolder;
					contacts[ i ] = ch.contact;
				}
			}

			return contacts;
		}

		private void UpdateLastUpdate()
		{
			// Gives every change a distinct LastUpdate, even when two changes happen within one
			// DateTime.Now tick. If the clock has not moved since the last call, the stored value
			// is bumped by one tick instead. Example: two updates at 10:00:00.0000000 yield
			// 10:00:00.0000000 and then 10:00:00.0000001. Callers compare LastUpdate to decide
			// whether to requery.
			if ( this.lastDateTimeNow.Equals( DateTime.Now ) )
			{
				this.lastUpdate = this.lastUpdate.AddTicks( 1 );
				return;
			}

			this.lastDateTimeNow = DateTime.Now;
			this.lastUpdate = this.lastDateTimeNow;
		}

		#endregion

		#region Table Creation

		private bool started = false;
		private LazyAddDataSet contactsDataSet = null;
		private LazyAddDataSet phonesDataSet = null;
		private LazyAddDataSet emailsDataSet = null;
		private LazyAddDataSet messengersDataSet = null;
		private LazyAddDataSet contactMembershipDataSet = null;

		private void CreateTables( DbSettings settings )
		{
			try
			{
				// Order is important since some of these tables refer to others
				this.CreateLastUpdatedTable( settings );
				this.CreatePhonesTable( settings );
				this.CreateEmailsTable( settings );
				this.CreateMessengersTable( settings );
				this.CreateGroupsTable( settings );
				this.CreateContactParentsTable( settings );
				this.CreateContactsTable( settings );
				this.CreateNextIdTable( settings );

				// Marks the schema update as done only after every table was created or updated;
				// any failure skips it and is rethrown.
				settings.SetDBUpdateDone();
			}
			catch( Exception e )
			{
				Log.LogError( "PIM" , "Failed to create the tables for the PIM database." );
				throw e;
			}
		}

		private void CreateLastUpdatedTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[] {
				new FieldInfo( -1 , "sequence" , FieldInfo.DataType.INTEGER , true , true , false , true , true ) };
			this.CreateTable( settings , "CONTACTSLASTUPDATED" , fields );
		}

		private void CreatePhonesTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[ 12 ];
			fields[ 0 ] = new FieldInfo( -1 , "PhoneId" , FieldInfo.DataType.INTEGER , true , true , false , true , true );
			fields[ 1 ] = new FieldInfo( -1 , "ContactId" , FieldInfo.DataType.INTEGER , false , true , false , true , false );
			fields[ 2 ] = new FieldInfo( 60 , "PhoneNumber" , FieldInfo.DataType.VARCHAR , false , true , true , true , false );
			fields[ 3 ] = new FieldInfo( 127 , "Label" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			// Labels and names become NVARCHAR only on SQL Server; Access keeps VARCHAR.
			if ( settings.DBType == DbTypes.SQLServer )
				fields[ 3 ].Type = FieldInfo.DataType.NVARCHAR;
			fields[ 4 ] = new FieldInfo( -1 , "Favorite" , FieldInfo.DataType.BIT , false , false , true , true , false );
			fields[ 5 ] = new FieldInfo( -1 , "ContactType" , FieldInfo.DataType.INTEGER , false , false , false , true , false );
			fields[ 6 ] = new FieldInfo( 255 , "AccountCodes" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			fields[ 7 ] = new FieldInfo( -1 , "DialAsNumber" , FieldInfo.DataType.BIT , false , false , true , true , false );
			fields[ 8 ] = new FieldInfo( 255 , "PhoneContext" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			fields[ 9 ] = new FieldInfo( -1 , "ExtensionType" , FieldInfo.DataType.INTEGER , false , false , true , true , false );
			fields[ 10 ] = new FieldInfo( 255 , "Extension" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			fields[ 11 ] = new FieldInfo( 255 , "Pars" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			this.CreateTable( settings , "PHONES" , fields );
		}

		private void CreateEmailsTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[ 6 ];
			fields[ 0 ] = new FieldInfo( -1 , "EmailId" , FieldInfo.DataType.INTEGER , true , true , false , true , true );
			fields[ 1 ] = new FieldInfo( -1 , "ContactId" , FieldInfo.DataType.INTEGER , false , true , false , true , false );
			fields[ 2 ] = new FieldInfo( 255 , "Email" , FieldInfo.DataType.VARCHAR , false , true , true , true , false );
			fields[ 3 ] = new FieldInfo( 127 , "Label" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			if ( settings.DBType == DbTypes.SQLServer )
				fields[ 3 ].Type = FieldInfo.DataType.NVARCHAR;
			fields[ 4 ] = new FieldInfo( -1 , "Favorite" , FieldInfo.DataType.BIT , false , false , true , true , false );
			fields[ 5 ] = new FieldInfo( -1 , "ContactType" , FieldInfo.DataType.INTEGER , false , false , false , true , false );
			this.CreateTable( settings , "EMAILS" , fields );
		}

		private void CreateMessengersTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[ 9 ];
			fields[ 0 ] = new FieldInfo( -1 , "MessengerId" , FieldInfo.DataType.INTEGER , true , true , false , true , true );
			fields[ 1 ] = new FieldInfo( -1 , "ContactId" , FieldInfo.DataType.INTEGER , false , true , false , true , false );
			fields[ 2 ] = new FieldInfo( 127 , "LoginName" , FieldInfo.DataType.VARCHAR , false , true , true , true , false );
			fields[ 3 ] = new FieldInfo( 127 , "Label" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			if ( settings.DBType == DbTypes.SQLServer )
				fields[ 3 ].Type = FieldInfo.DataType.NVARCHAR;
			fields[ 4 ] = new FieldInfo( -1 , "Type" , FieldInfo.DataType.INTEGER , false , true , true , true , false );
			fields[ 5 ] = new FieldInfo( -1 , "Favorite" , FieldInfo.DataType.BIT , false , false , true , true , false );
			fields[ 6 ] = new FieldInfo( -1 , "ContactType" , FieldInfo.DataType.INTEGER , false , false , false , true , false );
			fields[ 7 ] = new FieldInfo( -1 , "IsDefault" , FieldInfo.DataType.BIT , false , false , true , true , false );
			fields[ 8 ] = new FieldInfo( 255 , "DisplayName" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			if ( settings.DBType == DbTypes.SQLServer )
				fields[ 8 ].Type = FieldInfo.DataType.NVARCHAR;
			this.CreateTable( settings , "MESSENGERS" , fields );
		}

		private void CreateGroupsTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[ 5 ];
			fields[ 0 ] = new FieldInfo( -1 , "GroupId" , FieldInfo.DataType.INTEGER , true , true , false , true , true );
			fields[ 1 ] = new FieldInfo( 127 , "Name" , FieldInfo.DataType.VARCHAR , false , true , false , true , false );
			if ( settings.DBType == DbTypes.SQLServer )
				fields[ 1 ].Type = FieldInfo.DataType.NVARCHAR;
			fields[ 2 ] = new FieldInfo( -1 , "GroupType" , FieldInfo.DataType.INTEGER , false , false , true , true , false );
			fields[ 3 ] = new FieldInfo( -1 , "ParentGroupId" , FieldInfo.DataType.INTEGER , false , true , true , true , false );
			fields[ 4 ] = new FieldInfo( -1 , "AccountId" , FieldInfo.DataType.INTEGER , false , true , false , true , false );
			this.CreateTable( settings , "GROUPS" , fields );
		}

		private void CreateContactParentsTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[ 3 ];
			fields[ 0 ] = new FieldInfo( -1 , "Id" , FieldInfo.DataType.INTEGER , true , true , false , true , true );
			fields[ 1 ] = new FieldInfo( -1 , "ContactId" , FieldInfo.DataType.INTEGER , false , true , false , true , false );
			fields[ 2 ] = new FieldInfo( -1 , "ParentGroupId" , FieldInfo.DataType.INTEGER , false , true , false , true , false );
			this.CreateTable( settings , "CONTACT_PARENTS" , fields );
		}

		private void CreateContactsTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[ 15 ];
			fields[ 0 ] = new FieldInfo( -1 , "ContactId" , FieldInfo.DataType.INTEGER , true , true , false , false , true );
			fields[ 1 ] = new FieldInfo( -1 , "PIMType" , FieldInfo.DataType.INTEGER , false , true , true , true , false );
			fields[ 2 ] = new FieldInfo( -1 , "ContactType" , FieldInfo.DataType.INTEGER , false , false , false , true , false );
			fields[ 3 ] = new FieldInfo( 127 , "FirstName" , FieldInfo.DataType.VARCHAR , false , true , true , true , false );
			fields[ 4 ] = new FieldInfo( 127 , "LastName" , FieldInfo.DataType.VARCHAR , false , true , true , true , false );
			fields[ 5 ] = new FieldInfo( 127 , "MiddleName" , FieldInfo.DataType.VARCHAR , false , true , true , true , false );
			fields[ 6 ] = new FieldInfo( 255 , "Address" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			fields[ 7 ] = new FieldInfo( 255 , "CompanyName" , FieldInfo.DataType.VARCHAR , false , true , true , true , false );
			if ( settings.DBType == DbTypes.SQLServer )
			{
				fields[ 3 ].Type = FieldInfo.DataType.NVARCHAR;
				fields[ 4 ].Type = FieldInfo.DataType.NVARCHAR;
				fields[ 5 ].Type = FieldInfo.DataType.NVARCHAR;
				fields[ 6 ].Type = FieldInfo.DataType.NVARCHAR;
				fields[ 7 ].Type = FieldInfo.DataType.NVARCHAR;
			}
			fields[ 8 ] = new FieldInfo( -1 , "DefaultPhoneId" , FieldInfo.DataType.INTEGER , false , false , true , true , false );
			fields[ 9 ] = new FieldInfo( -1 , "DefaultEmailId" , FieldInfo.DataType.INTEGER , false , false , true , true , false );
			fields[ 10 ] = new FieldInfo( -1 , "DefaultMessengerId" , FieldInfo.DataType.INTEGER , false , false , true , true , false );
			// The ForeignKey width follows ForeignKeySize. The fifth argument is true only when
			// the size is at most 255, so it changes with that value.
			fields[ 11 ] = new FieldInfo( this.foreignKeySize , "ForeignKey" , FieldInfo.DataType.VARCHAR , false , ( this.foreignKeySize <= 255 ) , true , true , false );
			fields[ 12 ] = new FieldInfo( -1 , "AccountId" , FieldInfo.DataType.INTEGER , false , true , false , true , false );
			fields[ 13 ] = new FieldInfo( -1 , "Friend" , FieldInfo.DataType.INTEGER , false , false , false , true , false );
			fields[ 14 ] = new FieldInfo( 255 , "PictureURL" , FieldInfo.DataType.VARCHAR , false , false , true , true , false );
			this.CreateTable( settings , "CONTACTS" , fields );
		}

		private void CreateNextIdTable( DbSettings settings )
		{
			FieldInfo[] fields = new FieldInfo[] {
				new FieldInfo( -1 , "Id" , FieldInfo.DataType.INTEGER , true , true , false , true , true ) };
			this.CreateTable( settings , "NEXTID" , fields );
		}

		/// <summary>
		/// Creates the table if it does not exist, otherwise updates its columns.
		/// </summary>
		private void CreateTable( DbSettings settings , string tableName , FieldInfo[] fields )
		{
			if ( settings.DBType == DbTypes.MSAccess )
			{
				string directory = Path.GetDirectoryName( settings.Path );
				string fileName = Path.GetFileName( settings.Path );

				if ( !DbTools.ContainsTable( directory , fileName , tableName ) )
				{
					DbTools.CreateTable( directory , fileName , tableName , fields );
					return;
				}

				DbTools.UpdateTable( directory , fileName , tableName , fields );

				// fill the columns added to existing tables
				if ( tableName == "GROUPS" || tableName == "CONTACTS" )
				{
					string strSQL = "";
					if ( tableName == "GROUPS" )
						strSQL = "UPDATE GROUPS SET GROUPS.AccountId = 0 WHERE GROUPS.AccountId is null";
					else
						strSQL = "UPDATE CONTACTS SET CONTACTS.AccountId = 0, CONTACTS.Friend = 0 WHERE CONTACTS.AccountId is null";

					using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
					{
						using ( OleDbCommand cmd = new OleDbCommand() )
						{
							cmd.Connection = conn;
							cmd.CommandText = strSQL;
							cmd.ExecuteNonQuery();
						}
					}
				}
			}
			else if ( settings.DBType == DbTypes.SQLServer )
			{
				if ( !DbTools.ContainsTable( settings.Server , settings.Username , settings.Password , settings.Database , tableName ) )
				{
					DbTools.CreateTable( settings.Server , settings.Username , settings.Password , settings.Database , tableName , fields );
					return;
				}

				DbTools.UpdateTable( settings.Server , settings.Username , settings.Password , settings.Database , tableName , fields );
			}
			else
				throw new ApplicationException( "Unknown database type: " + settings.DBType.ToString() );
		}

		#endregion

		#region Last Update in DB

		/// <summary>
		/// Reloads the cached data if another instance changed the database.
		/// </summary>
		private void TestReload()
		{
			if ( this.dbSettings.DBType != DbTypes.SQLServer )
				return;

			// Reloads only when the shared sequence row in CONTACTSLASTUPDATED has grown past the
			// value this instance last saw. This applies only to SQL Server; the check above skips
			// every other database type.
			if ( this.lastUpdateInDB < this.GetLastUpdateInDB() )
			{
				// Reads the counter again instead of reusing the compared value, so a change made
				// between the two reads is also absorbed before Reload runs.
				this.lastUpdateInDB = this.GetLastUpdateInDB();
				this.Reload();
			}
		}

		private int GetLastUpdateInDB()
		{
			try
			{
				int sequence = -1;

				if ( this.dbSettings.DBType == DbTypes.SQLServer )
				{
					using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings.Server , this.dbSettings.Username , this.dbSettings.Password , this.dbSettings.Database ) )
					{
						using ( OleDbDataAdapter adapter = new OleDbDataAdapter( "select sequence from CONTACTSLASTUPDATED" , conn ) )
						{
							using ( new OleDbCommandBuilder( adapter ) )
							{
								DataSet ds = new DataSet();
								adapter.Fill( ds , "CONTACTSLASTUPDATED" );

								if ( ds.Tables[ "CONTACTSLASTUPDATED" ].Rows.Count > 0 )
								{
									DataRow row = ds.Tables[ "CONTACTSLASTUPDATED" ].Rows[ 0 ];
									sequence = (int) row[ 0 ];
								}
							}
						}
					}

					return sequence;
				}

				return 0;
			}
			catch ( Exception e )
			{
				Log.LogError( "ContactsService" , "Unable to get last update" , e );
				// On any read failure this returns int.MaxValue. If TestReload then sees a stored
				// counter below it, it reloads and stores int.MaxValue, and after that no later
				// counter can compare greater.
				return int.MaxValue;
			}
		}

		private void InitLastUpdateInDB()
		{
			try
			{
				if ( this.dbSettings.DBType == DbTypes.SQLServer )
				{
					this.lastUpdateInDB = this.GetLastUpdateInDB();

					// A counter of -1 means the table has no row yet, so a first row holding 1 is
					// inserted and read back.
					if ( this.lastUpdateInDB < 0 )
					{
						using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
						{
							using ( OleDbCommand cmd = conn.CreateCommand() )
							{
								cmd.CommandText = "insert into CONTACTSLASTUPDATED  values(1)";
								cmd.ExecuteNonQuery();
								this.lastUpdateInDB = this.GetLastUpdateInDB();
							}
						}
					}
				}
				else
					this.lastUpdateInDB = int.MaxValue;
			}
			catch ( Exception e )
			{
				Log.LogError( "ContactsService" , "Unable to initialize contacts service" , e );
				this.lastUpdateInDB = int.MaxValue;
			}
		}

		private void SetLastUpdateInDB()
		{
			try
			{
				if ( this.dbSettings.DBType == DbTypes.SQLServer )
				{
					using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings.Server , this.dbSettings.Username , this.dbSettings.Password , this.dbSettings.Database ) )
					{
						OleDbCommand cmd = conn.CreateCommand();
						// Every instance sharing the database increments this single counter; the
						// other instances see the higher value in TestReload and rebuild their
						// caches.
						cmd.CommandText = "update CONTACTSLASTUPDATED set sequence=sequence+1";
						cmd.ExecuteNonQuery();
					}

					this.UpdateLastUpdate();
					// The counter is re-read right after this instance increments it. This
					// instance's own change then does not look like a foreign change on the next
					// TestReload.
					this.lastUpdateInDB = this.GetLastUpdateInDB();
				}
			}
			catch ( Exception e )
			{
				Log.LogError( "ContactsService" , "Unable to set last update" , e );
				this.lastUpdateInDB = int.MaxValue;
			}
		}

		#endregion

		#region Contact Routines

		private void CreateContactsInDB( IContact[] contacts , IGroup parentGroup )
		{
			// Validate...
			ContactValidator.ValidateContactFields( contacts );
			ContactValidator.ValidateContactIDForCreation( contacts );
			GroupValidator.ValidateGroupID( parentGroup );

			int parentGroupId = ( parentGroup != null ) ? parentGroup.ID : RootGroupID;

			// open a connection
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				try
				{
					// open the tables
					this.OpenAddDataSets( conn );

					// Create each contact one-by-one
					for ( int i = 0 ; i < contacts.Length ; i++ )
						this.CreateContactImpl( contacts[ i ] , parentGroupId );
					this.SetLastUpdateInDB();
				}
				finally
				{
					// close the tables
					this.CloseAddDataSets();
				}
			}
		}

		private void DestroyContactsInDB( IContact[] contacts )
		{
			if ( contacts.Length == 0 )
				return;

			// validation
			ContactValidator.ValidateContactID( contacts );
			int[] intContactIds = new int[ contacts.Length ];
			for ( int cId = 0 ; cId < contacts.Length ; cId++ )
				intContactIds[ cId ] = contacts[ cId ].ID;

			this.DestroyContactsImpl( intContactIds );
			this.SetLastUpdateInDB();
		}

		private void UpdateContactsInDB( IContact[] contacts )
		{
			ContactValidator.ValidateContactID( contacts );

			// Update each contact one-by-one
			for ( int i = 0 ; i < contacts.Length ; i++ )
				this.UpdateContactImpl( contacts[ i ] );
			this.SetLastUpdateInDB();
		}

		private void MoveContactsInDB( IContact[] contacts , IGroup srcGroup , IGroup dstGroup )
		{
			ContactValidator.ValidateContactID( contacts );

			// An empty list passes validation and then does nothing.
			if ( contacts.Length <= 0 ) return;

			this.MoveContactsImpl( contacts , srcGroup , dstGroup );
			this.SetLastUpdateInDB();
		}

		private void AddContactsToGroupInDB( IContact[] contacts , IGroup group )
		{
			ContactValidator.ValidateContactID( contacts );

			// do it
			this.AddContactsToGroupImpl( contacts , group );
			this.SetLastUpdateInDB();
		}

		private void RemoveContactsFromGroupInDB( IContact[] contacts , IGroup group )
		{
			// validation
			ContactValidator.ValidateContactID( contacts );
			GroupValidator.ValidateGroupID( group );

			this.RemoveContactFromGroupImpl( contacts , group );
			this.SetLastUpdateInDB();
		}

		/// <summary>
		/// Gets contacts based on supplied criteria
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="loading"></param>
		/// <returns></returns>
		private IContact[] GetContactsInDB( IContactFilter filter, bool loading )
		{
			if( filter == null )
				filter = new ContactFilter();

			if ( loading )
				return this.GetContactsBySQL( ContactsSQL.SelectContacts( filter ) );
			else
				return this.GetContactsIdsBySQL( ContactsSQL.SelectContactsIds( filter ) );
		}

		public IContact[] GetContactsByNameTokens( string[] nameTokens )
		{
			return GetContactsByNameTokens( nameTokens, false );
		}

		public IContact[] GetContactsByNameTokens( string[] nameTokens, bool exactMatch )
		{
			// Only Access databases are supported; any other type throws NotImplementedException.
			if ( this.dbSettings.DBType != DbTypes.MSAccess )
				throw new NotImplementedException();

			OleDbDataReader reader = null;
			OleDbCommand cmd = null;
			IContact[] results = new IContact[0];

			// Build a SQL query out of the given names
			string query = "SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS WHERE";
			ArrayList parameterValues = new ArrayList();

			for ( int i = 0; i < nameTokens.Length; i++ )
			{
				// Escape the wildcard characters of the token for LIKE
				string tok = nameTokens[i];
				string likeTok = tok;

				char[] special = AccessSpecialCharacters.ToCharArray();
				foreach ( char c in special )
				{
					// Each special character is wrapped in brackets so LIKE matches it literally;
					// for example, "a_b" becomes "a[_]b". '[' is first in the list, so the
					// brackets added for later characters are never escaped again.
					likeTok = likeTok.Replace( new string( c , 1 ), "[" + c + "]" );
				}

				// and
				if ( i != 0 )
					query += " AND ";

				if ( exactMatch )
				{
					query += "((CONTACTS.FirstName = ?) OR (CONTACTS.MiddleName = ?) OR (CONTACTS.LastName = ?) OR (CONTACTS.CompanyName = ?) OR (CONTACTS.FirstName = ?) OR (CONTACTS.MiddleName = ?) OR (CONTACTS.LastName = ?) OR (CONTACTS.CompanyName = ?))";
					for ( int p = 0; p < 8; p++ )
						parameterValues.Add( tok );
				}
				else
				{
					query += "((CONTACTS.FirstName LIKE ?) OR (CONTACTS.MiddleName LIKE ?) OR (CONTACTS.LastName LIKE ?) OR (CONTACTS.CompanyName LIKE ?) OR (CONTACTS.FirstName LIKE ?) OR (CONTACTS.MiddleName LIKE ?) OR (CONTACTS.LastName LIKE ?) OR (CONTACTS.CompanyName LIKE ?))";
					// Each token is matched twice per field: as a prefix of the whole value
					// ("tok%") and as the start of any later word ("% tok%"). This makes 8
					// parameters per token, the same count as the exact-match branch.
					for ( int p = 0; p < 4; p++ )
						parameterValues.Add( likeTok + "%" );
					for ( int p = 0; p < 4; p++ )
						parameterValues.Add( "% " + likeTok + "%" );
				}
			}

			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				try
				{
					cmd = new OleDbCommand( query , conn );
					foreach ( string value in parameterValues )
						cmd.Parameters.AddWithValue( "?" , value );
					reader = cmd.ExecuteReader();

					if ( reader.HasRows )
					{
						ArrayList contacts = new ArrayList();

						while ( reader.Read() )
							contacts.Add( (int) reader[ NameToNumber( "CONTACTS.ContactId" ) ] );

						int[] ids = new int[ contacts.Count ];

						int el = 0;
						foreach ( int contact in contacts )
						{
							ids[ el ] = contact;
							el++;
						}

						results = GetContactsByIdsFromMem( ids );
					}

					return results;
				}
				catch( Exception e )
				{
					Log.LogError( "ContactsService" , "Exception while retrieving contacts." , e );
					throw new DataException( "Failed to retrieve contacts data from the database." , e );
				}
				finally
				{
					if ( reader != null ) reader.Close();
					if ( cmd != null ) cmd.Dispose();
				}
			}
		}

		/// <summary>
		/// Retrieves a list of contacts that match the provided Messenger login name.
		/// </summary>
		/// <param name="name">The login name of the Messenger contact.</param>
		/// <returns>A list of contact IDs if any are found, otherwise null.</returns>
		private int[] GetContactIdsByMessengerLoginName( string name )
		{
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				OleDbDataReader rdr = null;
				OleDbCommand cmd = null;

				try
				{
					string strSQL = ContactsSQL.SelectMessenger( name );
					cmd = new OleDbCommand( strSQL , conn );
					rdr = cmd.ExecuteReader();

					if ( !rdr.HasRows )
						return null;

					ArrayList ids = new ArrayList();

					while ( rdr.Read() )
						ids.Add( (int) rdr[ "ContactID" ] );

					int[] idSet = (int[]) ids.ToArray( typeof ( int ) );
					return idSet;
				}
				catch ( Exception e )
				{
					Log.LogError( "ContactsService" , "Exception while retrieving a Messenger." , e );
					throw e;
				}
				finally
				{
					if ( rdr != null ) rdr.Close();
					if ( cmd != null ) cmd.Dispose();
				}
			}
		}

		/// <summary>
		/// Retrieves a list of a contacts matching a specified SQL query.
		/// </summary>
		/// <param name="sql">The SQL query.</param>
		private IContact[] GetContactsBySQL( string sql )
		{
			OleDbDataReader rdr = null;
			OleDbCommand cmd = null;
			OleDbConnection conn = null;
			IContact[] contacts = new IContact[0];

			if ( startupConn != null )
				conn = startupConn;
			else
				conn = DbTools.OpenDatabaseConnection( this.dbSettings );
				
			try
			{
				cmd = new OleDbCommand( sql , conn );
				rdr = cmd.ExecuteReader();

				if ( rdr.HasRows )
					contacts = this.ReaderToContacts( rdr );

				return contacts;
			}
			catch ( Exception e )
			{
				Log.LogError( "ContactsService" , "Exception while retrieving contacts." , e );
				throw new DataException( "Failed to retrieve contacts data from the database." , e );
			}
			finally
			{
				if ( rdr != null ) rdr.Close();
				if ( cmd != null ) cmd.Dispose();
				if ( startupConn == null && conn != null )
					conn.Dispose();
			}
		}

		private IContact[] GetContactsIdsBySQL( string sql )
		{
			OleDbDataReader rdr = null;
			OleDbCommand cmd = null;
			OleDbConnection conn = null;
			IContact[] contacts = new IContact[0];

			if ( startupConn != null )
				conn = startupConn;
			else
				conn = DbTools.OpenDatabaseConnection( this.dbSettings );

			try
			{
				cmd = new OleDbCommand( sql , conn );
				rdr = cmd.ExecuteReader();

				if ( rdr.HasRows )
					contacts = this.ReaderToContactsWithOnlyId( rdr );

				return contacts;
			}
			catch ( Exception e )
			{
				Log.LogError( "ContactsService" , "Exception while retrieving contacts." , e );
				throw (e);
			}
			finally
			{
				if ( rdr != null ) rdr.Close();
				if ( cmd != null ) cmd.Dispose();
				if ( startupConn == null && conn != null )
					conn.Dispose();
			}
		}

		private IContact[] ReaderToContactsWithOnlyId( OleDbDataReader reader )
		{
			// Create a temporary empty contact
			IContact ct = null;

			ArrayList cts = new ArrayList(1000);

			while ( reader.Read() )
			{
				int id = -1;

				// A null ContactId yields a Contact with ID -1.
				if ( reader[ "ContactId" ] != DBNull.Value )
					id = (int)reader[ "ContactId" ];

				// Create an actual Contact object
				ct = new Contact( id );

				// Add it to the temporary list 
				cts.Add( ct );
			}

			// convert to IContact array
			return (IContact[]) cts.ToArray( typeof( IContact ) );
		}

		private IContact[] ReaderToContacts( OleDbDataReader reader )
		{
			// Create a temporary list of contacts
			ArrayList cts = new ArrayList();

			// Create a temporary empty contact
			IContact ct = null;

			// Run each row and create a Contact object with it
			Hashtable in_phone = new Hashtable();
			// These tables record phone, e-mail and messenger IDs already added. The join repeats
			// each entry across rows; for example, 2 phones × 3 e-mails gives 6 rows, yet each
			// phone must be added only once.
			Hashtable in_email = new Hashtable();
			Hashtable in_messenger = new Hashtable();

			// Each reader row is one row of a join, so a contact with 2 phones and 3 e-mails
			// arrives as several rows carrying the same contact columns. The rows of one contact
			// must arrive consecutively: a new Contact is started only when ContactId differs from
			// the previous row.
			while ( reader.Read() )
			{
				int newContact = -1;
				newContact = (int) reader[ NameToNumber( "CONTACTS.ContactId" ) ];

				// Create a new Contact object off the first instance of it
				if ( cts.Count == 0 || newContact != ( (IContact) cts[ cts.Count - 1 ] ).ID )
				{
					ct = new Contact( newContact );

					ct.PIMType = (PIMType) reader[ NameToNumber( "CONTACTS.PIMType" ) ];
					ct.ContactType = (ContactType) reader[ NameToNumber( "CONTACTS.ContactType" ) ];
					ct.FirstName = DbTools.DBStringToString( reader[ NameToNumber( "CONTACTS.FirstName" ) ] );
					ct.LastName = DbTools.DBStringToString( reader[ NameToNumber( "CONTACTS.LastName" ) ] );
					ct.MiddleName = DbTools.DBStringToString( reader[ NameToNumber( "CONTACTS.MiddleName" ) ] );
					ct.CompanyName = DbTools.DBStringToString( reader[ NameToNumber( "CONTACTS.CompanyName" ) ] );
					ct.Address = DbTools.DBStringToString( reader[ NameToNumber( "CONTACTS.Address" ) ] );
					ct.ForeignKey = DbTools.DBStringToString( reader[ NameToNumber( "CONTACTS.ForeignKey" ) ] );
					ct.AccountId = (int) reader[ NameToNumber( "CONTACTS.AccountId" ) ];
					ct.Friend = ( (int) reader[ NameToNumber( "CONTACTS.Friend" ) ] != 0 );
					ct.PictureURL = DbTools.DBStringToString( reader[ NameToNumber( "CONTACTS.PictureURL" ) ] );
					cts.Add( ct );
				}

				// Get the latest ContactObject
				ct = (IContact) cts[ cts.Count - 1 ];

				if ( reader.IsDBNull( NameToNumber( "PHONES.PhoneId" ) ) == false )
				{
					int newPhone = -1;
					newPhone = (int) reader[ NameToNumber( "PHONES.PhoneId" ) ];

					// -1 is the sentinel left when no ID was read, so it is never added as an
					// entry.
					if ( newPhone != -1 && in_phone.ContainsKey( newPhone ) == false )
					{
						in_phone[ newPhone ] = true;

						int phoneIDofDef = (int) reader[ NameToNumber( "CONTACTS.DefaultPhoneId" ) ];

						// Create a temporary empty contact information object 
						// and add it to the contact
						IPhone cinfo = new Phone(
							DbTools.DBStringToString( reader[ NameToNumber( "PHONES.Label" ) ] ) ,
							DbTools.DBStringToString( reader[ NameToNumber( "PHONES.PhoneNumber" ) ] ) ,
							DbTools.DBBoolToBool( reader[ NameToNumber( "PHONES.Favorite" ) ] ) );
						cinfo.ContactType = (ContactType) reader[ NameToNumber( "PHONES.ContactType" ) ];

						string acs = DbTools.DBStringToString( reader[ NameToNumber( "PHONES.AccountCodes" ) ] );
						// Account codes are stored as one string with a ';' after each code, the
						// format AddPhoneEntry writes. Empty pieces, including the one after the
						// trailing ';', are dropped. Example: "12;34;" gives the codes 12 and 34.
						string[] accountCodes = acs.Split( ';' );

						ArrayList acList = new ArrayList();
						for ( int acs_i = 0 ; acs_i < accountCodes.Length ; acs_i++ )
						{
							string accountCode = accountCodes[ acs_i ].Trim();
							if ( accountCode.Length > 0 )
								acList.Add( new AccountCode( accountCode ) );
						}
						cinfo.AccountCodes = (IAccountCode[]) acList.ToArray( typeof ( IAccountCode ) );
						// A true DialAsNumber column maps to DialType.Phone, and only then is the
						// detail read. AddPhoneEntry writes the column as (DialType == Phone), so
						// the two sides stay consistent.
						cinfo.DialType = DbTools.DBBoolToBool( reader[ NameToNumber( "PHONES.DialAsNumber" ) ] ) == true ? DialType.Phone : DialType.SIP;

						if ( cinfo.DialType == DialType.Phone )
						{
							PhoneDetail detail = new PhoneDetail();
							detail.PhoneContext = DbTools.DBStringToString( reader[ NameToNumber( "PHONES.PhoneContext" ) ] );
							detail.ExtType = (ExtensionType) DbTools.DBIntToInt( reader[ NameToNumber( "PHONES.ExtensionType" ) ] );
							detail.Extension = DbTools.DBStringToString( reader[ NameToNumber( "PHONES.Extension" ) ] );

							Hashtable parameters = new Hashtable();
							string pars = DbTools.DBStringToString( reader[ NameToNumber( "PHONES.Pars" ) ] );
							// Pars holds "key=value;" pairs. Each pair is split at its first '=',
							// so "a=b=c" gives the key "a" and the value "b=c". Pieces without '='
							// are skipped. A repeated key makes Hashtable.Add throw.
							string[] parsArray = pars.Split( ';' );

							for ( int iPar = 0 ; iPar < parsArray.Length ; iPar++ )
							{
								int pos = parsArray[ iPar ].IndexOf( '=' );

								if ( pos != -1 )
									parameters.Add( parsArray[ iPar ].Substring( 0 , pos ) , parsArray[ iPar ].Substring( pos + 1 ) );
							}

							detail.Parameters = parameters;
							cinfo.Detail = detail;
						}

						// Each entry grows the array by one and copies the old contents. This
						// assumes the new Contact starts with empty, non-null Phones, Emails and
						// Messengers arrays.
						IPhone[] phone = new IPhone[ ct.Phones.Length + 1 ];
						Array.Copy( ct.Phones , phone , ct.Phones.Length );
						phone[ phone.Length - 1 ] = cinfo;
						ct.Phones = phone;

						// Set the current phone number to the default if the 
						// phone is the default number
						if ( phoneIDofDef == (int) reader[ NameToNumber( "PHONES.PhoneId" ) ] )
							ct.DefaultPhone = cinfo;
					}
				}

				if ( reader.IsDBNull( NameToNumber( "EMAILS.EmailId" ) ) == false )
				{
					int newEmail = -1;
					newEmail = (int) reader[ NameToNumber( "EMAILS.EmailId" ) ];

					if ( newEmail != -1 && in_email.ContainsKey( newEmail ) == false )
					{
						in_email[ newEmail ] = true;

						int emailIDofDef = (int) reader[ NameToNumber( "CONTACTS.DefaultEmailId" ) ];

						// Create a temporary empty contact information object 
						// and add it to the contact
						IEmail einfo = new Email(
							DbTools.DBStringToString( reader[ NameToNumber( "EMAILS.Label" ) ] as string ) ,
							DbTools.DBStringToString( reader[ NameToNumber( "EMAILS.Email" ) ] as string ) ,
							DbTools.DBBoolToBool( reader[ NameToNumber( "EMAILS.Favorite" ) ] ) );
						einfo.ContactType = (ContactType) reader[ NameToNumber( "EMAILS.ContactType" ) ];

						IEmail[] email = new IEmail[ ct.Emails.Length + 1 ];
						Array.Copy( ct.Emails , email , ct.Emails.Length );
						email[ email.Length - 1 ] = einfo;
						ct.Emails = email;

						// Set the current email address to the default if the 
						// email is the default email
						if ( emailIDofDef == (int) reader[ NameToNumber( "EMAILS.EmailId" ) ] )
							ct.DefaultEmail = einfo;
					}
				}

				if ( reader.IsDBNull( NameToNumber( "MESSENGERS.MessengerId" ) ) == false )
				{
					int newMessenger = -1;
					newMessenger = (int) reader[ NameToNumber( "MESSENGERS.MessengerId" ) ];

					if ( newMessenger != -1 && in_messenger.ContainsKey( newMessenger ) == false )
					{
						in_messenger[ newMessenger ] = true;

						// Create a temporary empty contact information object
						// and add it to the contact
						IPresenceContact messenger = new PresenceContactBase(
							DbTools.DBStringToString( reader[ NameToNumber( "MESSENGERS.Label" ) ] ) ,
							DbTools.DBStringToString( reader[ NameToNumber( "MESSENGERS.LoginName" ) ] ) ,
							(PresenceProvider) reader[ NameToNumber( "MESSENGERS.Type" ) ] ,
							DbTools.DBBoolToBool( reader[ NameToNumber( "MESSENGERS.Favorite" ) ] ) );
						messenger.ContactType = (ContactType) reader[ NameToNumber( "MESSENGERS.ContactType" ) ];
						messenger.DisplayName = DbTools.DBStringToString( reader[ NameToNumber( "MESSENGERS.DisplayName" ) ] );

						IPresenceContact[] presenceContacts = new IPresenceContact[ ct.Messengers.Length + 1 ];
						Array.Copy( ct.Messengers , presenceContacts , ct.Messengers.Length );
						presenceContacts[ presenceContacts.Length - 1 ] = messenger;
						ct.Messengers = presenceContacts;

						// Set the default proivder if this is the default provider
						if ( DbTools.DBBoolToBool( reader[ NameToNumber( "MESSENGERS.IsDefault" ) ] ) )
							ct.SetDefaultMessenger( messenger );
					}
				}
			}

			// Convert the results to an array of IContacts
			return (IContact[]) cts.ToArray( typeof( IContact ) );
		}

		/// <summary>
		/// Returns field names indexed by number for contact reader
		/// </summary>
		private Hashtable nameToNumberMap = null;
		/// <summary>
		/// Maps "TABLE.Column" names to the ordinal positions of the joined contact query. The
		/// order below must match that query's column order exactly, because ReaderToContacts reads
		/// by position. The resulting ranges are CONTACTS 0–14, PHONES 15–26, EMAILS 27–32,
		/// MESSENGERS 33–41, CONTACT_PARENTS 42–44 and GROUPS 45–49. For example, PHONES.PhoneId is
		/// 15 and EMAILS.EmailId is 27.
		/// </summary>
		private int NameToNumber( string name )
		{
			// The map is built once on first use and reused for every later lookup. An unknown
			// name makes the (int) cast of a null entry throw.
			if ( nameToNumberMap == null )
			{
				nameToNumberMap = new Hashtable();
				int i = 0;

				// Changes here should also be made to ContactsSQL.SelectContacts
				// Contact Table
				nameToNumberMap[ "CONTACTS.ContactId" ] = i++;
				nameToNumberMap[ "CONTACTS.PIMType" ] = i++;
				nameToNumberMap[ "CONTACTS.ContactType" ] = i++;
				nameToNumberMap[ "CONTACTS.FirstName" ] = i++;
				nameToNumberMap[ "CONTACTS.LastName" ] = i++;
				nameToNumberMap[ "CONTACTS.MiddleName" ] = i++;
				nameToNumberMap[ "CONTACTS.Address" ] = i++;
				nameToNumberMap[ "CONTACTS.CompanyName" ] = i++;
				nameToNumberMap[ "CONTACTS.DefaultPhoneId" ] = i++;
				nameToNumberMap[ "CONTACTS.DefaultEmailId" ] = i++;
				nameToNumberMap[ "CONTACTS.DefaultMessengerId" ] = i++;
				nameToNumberMap[ "CONTACTS.ForeignKey" ] = i++;
				nameToNumberMap[ "CONTACTS.AccountId" ] = i++;
				nameToNumberMap[ "CONTACTS.Friend" ] = i++;
				nameToNumberMap[ "CONTACTS.PictureURL" ] = i++;

				// Phones Table
				nameToNumberMap[ "PHONES.PhoneId" ] = i++;
				nameToNumberMap[ "PHONES.ContactId" ] = i++;
				nameToNumberMap[ "PHONES.PhoneNumber" ] = i++;
				nameToNumberMap[ "PHONES.Label" ] = i++;
				nameToNumberMap[ "PHONES.Favorite" ] = i++;
				nameToNumberMap[ "PHONES.ContactType" ] = i++;
				nameToNumberMap[ "PHONES.AccountCodes" ] = i++;
				nameToNumberMap[ "PHONES.DialAsNumber" ] = i++;
				nameToNumberMap[ "PHONES.PhoneContext" ] = i++;
				nameToNumberMap[ "PHONES.ExtensionType" ] = i++;
				nameToNumberMap[ "PHONES.Extension" ] = i++;
				nameToNumberMap[ "PHONES.Pars" ] = i++;

				// Emails Table
				nameToNumberMap[ "EMAILS.EmailId" ] = i++;
				nameToNumberMap[ "EMAILS.ContactId" ] = i++;
				nameToNumberMap[ "EMAILS.Email" ] = i++;
				nameToNumberMap[ "EMAILS.Label" ] = i++;
				nameToNumberMap[ "EMAILS.Favorite" ] = i++;
				nameToNumberMap[ "EMAILS.ContactType" ] = i++;

				// Messengers Table
				nameToNumberMap[ "MESSENGERS.MessengerId" ] = i++;
				nameToNumberMap[ "MESSENGERS.ContactId" ] = i++;
				nameToNumberMap[ "MESSENGERS.LoginName" ] = i++;
				nameToNumberMap[ "MESSENGERS.Label" ] = i++;
				nameToNumberMap[ "MESSENGERS.Type" ] = i++;
				nameToNumberMap[ "MESSENGERS.Favorite" ] = i++;
				nameToNumberMap[ "MESSENGERS.ContactType" ] = i++;
				nameToNumberMap[ "MESSENGERS.IsDefault" ] = i++;
				nameToNumberMap[ "MESSENGERS.DisplayName" ] = i++;

				// ContactParents Table
				nameToNumberMap[ "CONTACT_PARENTS.Id" ] = i++;
				nameToNumberMap[ "CONTACT_PARENTS.ContactId" ] = i++;
				nameToNumberMap[ "CONTACT_PARENTS.ParentGroupId" ] = i++;

				// Groups Table
				nameToNumberMap[ "GROUPS.GroupId" ] = i++;
				nameToNumberMap[ "GROUPS.Name" ] = i++;
				nameToNumberMap[ "GROUPS.GroupType" ] = i++;
				nameToNumberMap[ "GROUPS.ParentGroupId" ] = i++;
				nameToNumberMap[ "GROUPS.AccountId" ] = i++;
			}
			return (int)nameToNumberMap[ name ];
		}

		#endregion

		#region Group Routines
		private void ValidateSrcDstGroup( IGroup srcGroup , IGroup dstGroup )
		{
			if ( srcGroup == null && dstGroup == null )
				throw new ArgumentNullException( "group" , "The groups cannot be both null" );

			GroupValidator.ValidateGroupID( srcGroup );
			GroupValidator.ValidateGroupID( dstGroup );
		}

		private IGroup CreateGroupInDB( IGroup group , IGroup parentGroup )
		{
			// validation
			if ( parentGroup == null )
				parentGroup = this.RootGroup;
			else
				GroupValidator.ValidateGroupID( parentGroup );

			// The ID is reset before CreateGroupImpl assigns a fresh one. The returned group is
			// the caller's own object, now carrying the new ID.
			group.ID = -1;
			this.CreateGroupImpl( group , parentGroup );
			this.SetLastUpdateInDB();
			return group;
		}

		private IGroup[] DestroyGroupInDB( IGroup group )
		{
			if ( group == null ) throw new ArgumentNullException( "group" );
			IGroup[] groupDestroyed = DestroyGroupsImpl( new IGroup[] { group } );
			this.SetLastUpdateInDB();

			return groupDestroyed;
		}

		private IGroup[] DestroyGroupsInDB( IGroup[] groups )
		{
			if ( groups == null ) throw new ArgumentNullException( "groups" );
			// An empty list returns an empty result without touching the database.
			if ( groups.Length <= 0 ) return new IGroup[0];

			IGroup[] groupDestroyed = DestroyGroupsImpl( groups );
			this.SetLastUpdateInDB();
			return groupDestroyed;
		}

		private void UpdateGroupInDB( IGroup group )
		{
			// validation
			if ( group == null ) throw new ArgumentNullException( "groups" );
			GroupValidator.ValidateGroupID( group );

			// The current parent is read from the database so that UpdateGroupImpl rewrites the
			// row without moving the group.
			int parentGroupId = this.GetParentGroupId( group );
			if ( parentGroupId == -1 ) throw new ApplicationException( "GroupId = " + group.ID + " does not exist" );

			// do it
			this.UpdateGroupImpl( group , parentGroupId );
			this.SetLastUpdateInDB();
		}

		private void MoveGroupInDB( IGroup group , IGroup dstGroup )
		{
			// validation
			if ( group == null ) throw new ArgumentNullException( "groups" );
			GroupValidator.ValidateGroupID( group );

			if ( dstGroup != null && group.ID == dstGroup.ID )
				throw new ArgumentException( "Destination GroupId cannot be the same as the GroupId itself." );

			// Determine what the new parent group id for this group is going to be
			int newParentId = RootGroupID;
			// A missing, negative or root destination moves the group under the root. Any other
			// destination must exist, which is checked through its parent lookup.
			if ( dstGroup != null && dstGroup.ID >= 0 && dstGroup.ID != RootGroupID )
			{
				int tmpId = this.GetParentGroupId( dstGroup );
				if ( tmpId == -1 ) throw new ApplicationException( "Destination group (" + dstGroup.ID + ", " + dstGroup.Name + ") does not exist");
				newParentId = dstGroup.ID;
			}

			// do it
			this.UpdateGroupImpl( group , newParentId );
			this.SetLastUpdateInDB();
		}

		/// <summary>
		/// Returns the child groups of parentGroup.
		/// </summary>
		/// <param name="parentGroup"></param>
		/// <returns></returns>
		private IGroup[] GetGroupsFromDB( IGroup parentGroup )
		{
			// test the connection
			OleDbConnection conn = null;

			if ( this.startupConn != null )
				conn = this.startupConn;
			else
				conn = DbTools.OpenDatabaseConnection( this.dbSettings );

			int parentGroupId = this.RootGroupID;
			// Any parent with an ID of 0 or less is queried as the root group.
			if ( parentGroup != null && parentGroup.ID > 0 )
				parentGroupId = parentGroup.ID;

			OleDbDataReader rdr = null;
			OleDbCommand cmd = null;

			try
			{
				string strSQL = ContactsSQL.SelectChildrenGroups( parentGroupId );

				cmd = new OleDbCommand( strSQL , conn );
				rdr = cmd.ExecuteReader();

				// Create an ArrayList and fill it with the groups
				ArrayList al = new ArrayList();
				while ( rdr.Read() )
					al.Add( new Group( (int) rdr[ "GroupId" ] , (string) rdr[ "Name" ], (GroupType)rdr["GroupType"], (int)rdr["AccountId"] ) );

				// Convert al from ArrayList to IGroup[] and then return it
				return al.ToArray( typeof ( IGroup ) ) as IGroup[];
			} 
			catch( Exception e )
			{
				Log.LogError( "ContactsService" , "Exception while retrieving groups." , e );
				throw e;
			}
			finally
			{
				if ( rdr != null ) rdr.Close();
				if ( cmd != null ) cmd.Dispose();
				if ( this.startupConn == null && conn != null )
					conn.Dispose();
			}
		}

		#endregion

		#region Contact Implementation Routines

		private void CreateContactImpl( IContact contact , int groupId )
		{
			// validation for parent group
			if ( this.GroupExists( groupId ) == false )
				throw new ApplicationException( "Cannot create contact into a nonexistent GroupId: " + groupId );
        
			// One IDMaker sequence supplies IDs for contacts, phones, e-mails, messengers,
			// memberships and groups alike, so no two rows across these tables share an ID.
			int contactTableId = IDMaker.GetNextId();
			int defaultPhoneId = -1;
			int defaultEmailId = -1;
			// This stays -1. The default messenger is stored as the IsDefault flag on its
			// MESSENGERS row instead.
			int defaultMessengerId = -1;

			// insert the new contact phones into the PHONES table
			int newPhoneId;
			foreach ( IPhone phone in contact.Phones )
			{
				newPhoneId = this.AddPhoneEntry( contactTableId, phone );
				if ( phone == contact.DefaultPhone )
					defaultPhoneId = newPhoneId;
			}

			// insert the new contact emails into the EMAILS table
			int newEmailId;
			foreach ( IEmail email in contact.Emails )
			{
				newEmailId = this.AddEmailEntry( contactTableId, email );
				if ( email == contact.DefaultEmail )
					defaultEmailId = newEmailId;
			}

			// insert the new contact messengers into the MESSENGERS table
			bool isDefault;
			foreach ( IPresenceContact messenger in contact.Messengers )
			{
				isDefault = ( contact.GetDefaultMessenger( messenger.PresenceProvider ) == messenger );
				this.AddMessengerEntry( contactTableId, messenger, isDefault );
			}

			// insert the new contact into the CONTACTS table
			this.AddContactEntry( contactTableId , defaultPhoneId , defaultEmailId , defaultMessengerId , contact );

			// insert the new row into the CONTACT_PARENTS table
			this.AddContactMembershipImpl( contactTableId , groupId );
		}

		private int AddPhoneEntry( int contactId, IPhone phone )
		{
			int newPhoneId = IDMaker.GetNextId();

			// join the account codes together for insert
			StringBuilder sbAC = new StringBuilder();
			if ( phone.AccountCodes != null )
			{
				// join the account codes together for insert
				foreach ( IAccountCode ac in phone.AccountCodes )
				{
					sbAC.Append( ac.Number );
					sbAC.Append( ";" );
				}
			}

			// join the non-null phone details into a string
			IPhoneDetail detail = null;
			string strDetail = string.Empty;

			if ( phone.DialType == DialType.Phone && phone.Detail != null )
			{
				detail = phone.Detail;

				StringBuilder sbParameters = new StringBuilder();
				foreach ( object keyString in detail.Parameters.Keys )
				{
					if ( detail.Parameters[ keyString ] != null )
						sbParameters.AppendFormat( "{0}={1};" , keyString.ToString() , detail.Parameters[ keyString ].ToString() );
				}
				strDetail = sbParameters.ToString();
			}
			else
				detail = new PhoneDetail();

			// insert new phone into the PHONES table
			object[] o = new object[] {
				newPhoneId , contactId , phone.Number , phone.Label ,
				phone.Favorite , phone.ContactType , sbAC.ToString() ,
				phone.DialType == DialType.Phone ,
				detail.PhoneContext , (int) detail.ExtType , detail.Extension ,
				strDetail };
			this.phonesDataSet.AddRow( o );

			return newPhoneId;
		}

		private int AddEmailEntry( int contactId, IEmail email )
		{
			int newEmailId = IDMaker.GetNextId();

			// insert new email into the EMAILS table
			object[] o = new object[] {
				newEmailId,
				contactId ,
				email.Email ,
				email.Label ,
				email.Favorite ,
				email.ContactType };
			this.emailsDataSet.AddRow( o );

			return newEmailId;
		}

		private int AddMessengerEntry( int contactId, IPresenceContact messenger, bool isDefault )
		{
			int newMessengerId = IDMaker.GetNextId();

			// insert new messenger into the MESSENGERS table
			object[] o = new object[] {
				newMessengerId,
				contactId,
				messenger.LoginName ,
				messenger.Label ,
				messenger.PresenceProvider ,
				messenger.Favorite ,
				messenger.ContactType ,
				isDefault ,
				messenger.DisplayName };
			this.messengersDataSet.AddRow( o );

			return newMessengerId;
		}

		private void AddContactEntry( int contactId ,
			int defaultPhoneId , int defaultEmailId , int defaultMessengerId ,
			IContact contact )
		{
			// determine the account id to write
			if ( contact.AccountId < 0 )
			{
				if ( contact.ContactType == ContactType.Roamable )
					contact.AccountId = this.accountId;
				else
					contact.AccountId = 0;
			}

			// insert new contact into the CONTACTS table
			object[] o = new object[] {
				contactId ,
				contact.FirstName ,
				contact.LastName ,
				contact.MiddleName ,
				contact.Address ,
				contact.CompanyName ,
				contact.PIMType ,
				contact.ContactType ,
				defaultPhoneId ,
				defaultEmailId ,
				defaultMessengerId ,
				contact.ForeignKey ,
				contact.AccountId ,
				contact.Friend ? 1 : 0,
				contact.PictureURL};
			this.contactsDataSet.AddRow( o );

			// The caller's contact receives its new ID here, while the row is only queued. The
			// rows are committed when CreateContactsInDB closes the data sets in its finally
			// block, and AddContactsToMem then caches the contact under this ID.
			contact.ID = contactId;  // set the newly assigned ID for the contact			
		}

		#region LazyAddDataSet routines

		/// <summary>
		/// Opens up the LazyAddDataSets for CONTACTS, PHONES, EMAILS, MESSENGERS, CONTACT_PARENTS.
		/// </summary>
		private void OpenAddDataSets( OleDbConnection conn )
		{
			string[] allTableCols = null;

			// create the CONTACTS table
			allTableCols = new string[] {
				"ContactId",
				"FirstName" ,
				"LastName" ,
				"MiddleName" ,
				"Address" ,
				"CompanyName" ,
				"PIMType" ,
				"ContactType" ,
				"DefaultPhoneId" ,
				"DefaultEmailId" ,
				"DefaultMessengerId" ,
				"ForeignKey",
				"AccountId",
				"Friend",
				"PictureURL"};
			this.contactsDataSet = new LazyAddDataSet( 
				conn , "CONTACTS" , allTableCols );

			this.OpenPhonesEmailMessengersAddDataSets( conn );

			this.OpenContactMembershipAddDataSet( conn );
		}

		/// <summary>
		/// Closes up the LazyAddDataSets for CONTACTS, PHONES, EMAILS, MESSENGERS, CONTACT_PARENTS.
		/// </summary>
		private void CloseAddDataSets()
		{
			this.contactsDataSet.Commit();
			this.contactsDataSet = null;

			this.ClosePhonesEmailMessengersAddDataSets();

			this.CloseContactMembershipAddDataSet();
		}

		/// <summary>
		/// Opens up the LazyAddDataSets for PHONES, EMAILS, MESSENGERS.
		/// </summary>
		private void OpenPhonesEmailMessengersAddDataSets( OleDbConnection conn )
		{
			// create the PHONES table
			string[] allTableCols = new string[] {
				"PhoneId" ,
				"ContactId" ,
				"PhoneNumber" ,
				"Label" ,
				"Favorite" ,
				"ContactType" ,
				"AccountCodes" ,
				"DialAsNumber" ,
				"PhoneContext" ,
				"ExtensionType" ,
				"Extension" ,
				"Pars" };
			this.phonesDataSet = new LazyAddDataSet(
				conn , "PHONES" , allTableCols );

			// create the EMAILS table
			allTableCols = new string[] {
				"EmailId" ,
				"ContactId" ,
				"Email" ,
				"Label" ,
				"Favorite" ,
				"ContactType" };
			this.emailsDataSet = new LazyAddDataSet(
				conn , "EMAILS" , allTableCols );

			// create the MESSENGERS table
			allTableCols = new string[] {
				"MessengerId" ,
				"ContactId" ,
				"LoginName" ,
				"Label" ,
				"Type" ,
				"Favorite" ,
				"ContactType" ,
				"IsDefault" ,
				"DisplayName" };
			this.messengersDataSet = new LazyAddDataSet(
				conn , "MESSENGERS" , allTableCols );
		}

		/// <summary>
		/// Closes up the LazyAddDataSets for PHONES, EMAILS, MESSENGERS.
		/// </summary>
		private void ClosePhonesEmailMessengersAddDataSets()
		{
			this.phonesDataSet.Commit();
			this.emailsDataSet.Commit();
			this.messengersDataSet.Commit();

			this.phonesDataSet = null;
			this.emailsDataSet = null;
			this.messengersDataSet = null;
		}

		private void OpenContactMembershipAddDataSet( OleDbConnection conn )
		{
			// create the CONTACT_PARENTS table
			string[] allTableCols = new string[] {
				"Id" ,
				"ContactId" ,
				"ParentGroupId" };
			this.contactMembershipDataSet = new LazyAddDataSet(
				conn , "CONTACT_PARENTS" , allTableCols );
		}

		private void CloseContactMembershipAddDataSet()
		{
			this.contactMembershipDataSet.Commit();
			this.contactMembershipDataSet = null;
		}

		#endregion

		#region UpdateContact

		private void UpdateContactImpl( IContact contact )
		{
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				// There are a whole range of tables that we need to have
				// this contact removed from...
				string[] sqlCriteria;
				{
					string[] myArray = {
						SQLFormatter.FormatIntegerCriteria( "ContactId" , contact.ID )
					};
					sqlCriteria = myArray;
				}
				int defaultPhoneId = -1;
				int defaultEmailId = -1;
				int defaultMessengerId = -1;

				// Delete the desired entry and any others that might link to it first
				DbTableTools.RemoveEntry( conn , "PHONES" , sqlCriteria );
				DbTableTools.RemoveEntry( conn , "EMAILS" , sqlCriteria );
				DbTableTools.RemoveEntry( conn , "MESSENGERS" , sqlCriteria );

				// insert the contact phones associated with this new contact into the PHONES table
				this.OpenPhonesEmailMessengersAddDataSets( conn );
				foreach ( IPhone phone in contact.Phones )
				{
					int newPhoneId = this.AddPhoneEntry( contact.ID , phone );
					if ( phone == contact.DefaultPhone )
						defaultPhoneId = newPhoneId;
				}

				// insert the contact emails associated with this new contact into the EMAILS table
				foreach ( IEmail email in contact.Emails )
				{
					int newEmailId = this.AddEmailEntry( contact.ID , email );
					if ( email == contact.DefaultEmail )
						defaultEmailId = newEmailId;
				}

				// insert the contact messengers associated with this new contact into the MESSENGERS table
				bool isDefault;
				foreach ( IPresenceContact messenger in contact.Messengers )
				{
					isDefault = ( contact.GetDefaultMessenger( messenger.PresenceProvider ) == messenger );
					this.AddMessengerEntry( contact.ID, messenger, isDefault );
				}
				// Commits the re-inserted child rows before the CONTACTS row is rewritten with the
				// new default IDs.
				this.ClosePhonesEmailMessengersAddDataSets();

				// Replace...
				this.UpdateContactEntry( defaultPhoneId , defaultEmailId , defaultMessengerId ,
					contact );
			}
		}

		private void UpdateContactEntry( int defaultPhoneId ,
			int defaultEmailId , int defaultMessengerId ,
			IContact contact )
		{
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				// update into the CONTACTS table
				string[] sqlCriteria;
				{
					string[] myArray = {
						SQLFormatter.FormatIntegerCriteria( "ContactId" , contact.ID )
					};
					sqlCriteria = myArray;
				}
				string[] allTableCols;
				{
					string[] myArray = {
						"ContactId" ,
						"FirstName" ,
						"LastName" ,
						"MiddleName" ,
						"Address" ,
						"CompanyName" ,
						"PIMType" ,
						"ContactType" ,
						"DefaultPhoneId" ,
						"DefaultEmailId" ,
						"DefaultMessengerId" ,
						"ForeignKey",
						"AccountId",
						"Friend", 
						"PictureURL" };
					allTableCols = myArray;
				}
				object[] allTableRows;
				{
					object[] myArray = {
						contact.ID ,
						contact.FirstName ,
						contact.LastName ,
						contact.MiddleName ,
						contact.Address ,
						contact.CompanyName ,
						contact.PIMType ,
						contact.ContactType ,
						defaultPhoneId ,
						defaultEmailId ,
						defaultMessengerId ,
						contact.ForeignKey,
						contact.AccountId,
						contact.Friend ? 1 : 0,
						contact.PictureURL};
					allTableRows = myArray;
				}
				DbTableTools.UpdateEntry( conn , "CONTACTS" , sqlCriteria , allTableCols , allTableRows );
			}
		}

		#endregion

		#region DestroyContacts

		private void DestroyContactsImpl( int[] intContactIds )
		{
			if ( intContactIds.Length == 0 )
				return;

			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				string strColName = "ContactId";

				// processing
				string[] strContactIds = new string[ intContactIds.Length ];
				for ( int cId = 0 ; cId < intContactIds.Length ; cId++ )
					strContactIds[ cId ] = intContactIds[ cId ].ToString();

				DbTableTools.RemoveMultipleEntries( conn , "PHONES" , strColName , strContactIds );
				DbTableTools.RemoveMultipleEntries( conn , "EMAILS" , strColName , strContactIds );
				DbTableTools.RemoveMultipleEntries( conn , "MESSENGERS" , strColName , strContactIds );
				DbTableTools.RemoveMultipleEntries( conn , "CONTACTS" , strColName , strContactIds );
				DbTableTools.RemoveMultipleEntries( conn , "CONTACT_PARENTS" , strColName , strContactIds );
			}
		}

		#endregion

		#region ContactExists

		public bool ContactExists( int contactId )
		{
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
				return this.ContactExists( conn , contactId );
		}

		private bool ContactExists( OleDbConnection conn , int contactId )
		{
			if ( contactId <= 0 )
				return false;

			// A ContactId occurring more than once is treated as corrupt data and throws rather
			// than returning true.
			long rows = DbTableTools.GetNoOfEntries( conn , ContactsSQL.CountContacts( contactId ) );
			if ( rows == 1 ) return true;
			if ( rows == 0 ) return false;
			throw new ApplicationException( "Unexpected error: there are more than one contact with the same ContactId: " + contactId );
		}

		#endregion

		#endregion

		#region Group Implementation Routines

		#region Create

		private void CreateGroupImpl( IGroup group , IGroup parentGroup )
		{
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				int groupTableId = IDMaker.GetNextId();

				// determine the account id to write
				if ( group.AccountId < 0 )
				{
					// Same rule as for contacts: a negative AccountId becomes the current account
					// for Roamable groups and 0 for all others.
					if ( group.GroupType == GroupType.Roamable )
						group.AccountId = this.accountId;
					else
						group.AccountId = 0;
				}

				// insert the new group into the GROUPS table
				string[] allCols = new string[] {
					"GroupId" ,
					"ParentGroupId" ,
					"Name" ,
					"GroupType" ,
					"AccountId"
				};
				object[] allRows = new object[] {
					groupTableId ,
					parentGroup.ID ,
					group.Name ,
					group.GroupType ,
					group.AccountId
				};
				LazyAddDataSet groupsAddDataSet = new LazyAddDataSet( conn , "GROUPS" , allCols );
				groupsAddDataSet.AddRow( allRows );
				groupsAddDataSet.Commit();

				// Set the new ID for the group
				group.ID = groupTableId;
			}
		}

		private IGroup[] DestroyGroupsImpl( IGroup[] groups )
		{
			if ( groups == null ) 
				throw new ArgumentNullException( "groups" );

			ArrayList groupsToDestroy = new ArrayList();
			GetIdsOfGroupsToDestroy( groups, groupsToDestroy );

			string[] strIds = new string[ groupsToDestroy.Count ];
			int i = 0;
			foreach ( IGroup g in groupsToDestroy )
				strIds[ i++ ] = g.ID.ToString();

			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				// Memberships in the removed groups are deleted before the groups themselves. The
				// contacts stay in CONTACTS even when this leaves them in no group;
				// DeleteContactsWithNoParents removes such contacts.
				DbTableTools.RemoveMultipleEntries( conn , "CONTACT_PARENTS" , "ParentGroupId" , strIds );
				DbTableTools.RemoveMultipleEntries( conn , "GROUPS" , "GroupId" , strIds );
				return (IGroup[]) groupsToDestroy.ToArray( typeof( IGroup ) );
			}
		}

		private void GetIdsOfGroupsToDestroy( IGroup[] groups , ArrayList groupsToDestroy )
		{
			if ( groups == null ) throw new ArgumentNullException( "groups" );

			for ( int i = 0 ; i < groups.Length ; i++ )
			{
				IGroup group = groups[ i ];

				if ( group == null )
					throw new ArgumentNullException( "groups" );

				GroupValidator.ValidateGroupID( group );

				// Child groups come from the cache through GetGroups, so the cache must reflect
				// the current tree before a destroy.
				IGroup[] childGroups = this.GetGroups( group );

				// recursion sucks
				if ( childGroups.Length > 0 )
					this.GetIdsOfGroupsToDestroy( childGroups , groupsToDestroy );

				// Children are added before their parent. Example: destroying A with child B
				// yields [B, A], and DestroyGroupsInMem later removes every ID in the list,
				// descendants included.
				groupsToDestroy.Add( group );
			}
		}

		#endregion

		#region Update

		private void UpdateGroupImpl( IGroup group , int parentGroupId )
		{
			// update into the GROUPS table
			string[] sqlCriteria;
			{
				string[] myArray = {
					SQLFormatter.FormatIntegerCriteria( "GroupId" , group.ID )
				};
				sqlCriteria = myArray;
			}
			string[] allTableCols;
			{
				string[] myArray = {
					"GroupId",
					"ParentGroupId",
					"Name",
					"GroupType",
					"AccountId"
				};
				allTableCols = myArray;
			}
			object[] allTableRows;
			{
				object[] myArray = { group.ID, parentGroupId, group.Name, group.GroupType, group.AccountId };
				allTableRows = myArray;
			}
			OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings );

			try
			{
				DbTableTools.UpdateEntry( conn , "GROUPS" , sqlCriteria , allTableCols , allTableRows );
			}
			finally
			{
				if ( conn != null ) conn.Dispose();
			}
		}
		#endregion

		#region Move

		private void AddContactsToGroupImpl( IContact[] contacts , IGroup group )
		{
			GroupValidator.ValidateGroupID( group );
			if ( group == null )
				group = this.RootGroup;

			if ( this.GroupExists( group.ID ) == false )
				throw new ApplicationException( "Cannot add contact to a nonexistent group: " + group.ID );

			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				// open the add dataset we'll use for CONTACT_PARENTS table
				try
				{
					this.OpenContactMembershipAddDataSet( conn );
					foreach ( IContact contact in contacts )
					{
						// validate the contact ID
						if ( this.ContactExists( conn , contact.ID ) == false )
							throw new ApplicationException( "Contact does not exist: " + contact.ID );

						// if contact is already in group, then skip it
						if ( this.IsContactInGroup( contact , group ) )
							continue;

						// AddContact to group
						this.AddContactMembershipImpl( contact.ID , group.ID );
					}
				}
				finally
				{
					// close and commit
					this.CloseContactMembershipAddDataSet();
				}
			}
		}

		private void RemoveContactFromGroupImpl( IContact[] contacts , IGroup group )
		{
			if ( group == null ) group = this.RootGroup;
			// A group that does not exist in the database makes this a no-op instead of an error.
			if ( this.GroupExists( group.ID ) == false ) return;

			try
			{
				using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
				{
					int offset = 0;
					while ( offset < contacts.Length )
					{
						OleDbCommand cmd = conn.CreateCommand();
						try
						{
							StringBuilder sb = new StringBuilder( 2560 );
							sb.Append( "DELETE FROM CONTACT_PARENTS WHERE " );
							// Deletes are sent in batches of at most 70 (ContactId AND
							// ParentGroupId) terms per statement. Example: 150 contacts give
							// batches of 70, 70 and 10.
							for ( int i = 0 ; ( offset < contacts.Length && i < 70 ) ; offset++ , i++ )
							{
								sb.Append( "(ContactId=" );
								sb.Append( contacts[ offset ].ID.ToString() );
								sb.Append( " AND ParentGroupId=" );
								sb.Append( group.ID.ToString() );
								sb.Append( ")" );
								// " OR " goes only between terms. It is left off after the last
								// contact and after the 70th term of a batch, so no statement ends
								// in a dangling OR.
								if ( offset < contacts.Length - 1 && i < 69 ) sb.Append( " OR " );
							}
							cmd.CommandText = sb.ToString();
							cmd.ExecuteNonQuery();
						}
						finally
						{
							if ( cmd != null ) cmd.Dispose();
						}
					}
				}
			}
			catch ( Exception e )
			{
				string strMsg = "Failed to remove entries from table CONTACT_PARENTS";
				Log.LogError( "ContactsService.RemoveContactFromGroupImpl" , strMsg );
				throw new ApplicationException( strMsg , e );
			}
		}

		private void MoveContactsImpl( IContact[] contacts , IGroup srcGroup , IGroup dstGroup )
		{
			// validate the input
			this.ValidateSrcDstGroup( srcGroup , dstGroup );

			// used the default group if one is null
			if ( srcGroup == null )
				srcGroup = this.RootGroup;
			else if ( dstGroup == null )
				dstGroup = this.RootGroup;

			// Don't do anything if they're the same.
			if ( srcGroup.ID == dstGroup.ID )
				return;

			// Make sure the dstGroup exists
			if ( this.GroupExists( dstGroup.ID ) == false )
				throw new ApplicationException( "Destination group " + dstGroup.ID + "does not exist." );

			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				// Create a parameterized command, which will be used to
				// retrieve the id from the source parent group
				// and then update the id with the destination parent group id.
				OleDbCommand cmd = conn.CreateCommand();
				cmd.Connection = conn;
				cmd.CommandText = "SELECT Id FROM CONTACT_PARENTS WHERE ContactId = @ContactID AND ParentGroupId = @ParentID";
				cmd.Parameters.Add( "@ContactID" , OleDbType.Integer );
				cmd.Parameters.Add( "@ParentID" , OleDbType.Integer );
				cmd.Prepare();

				StringBuilder query = new StringBuilder( "" );
				int contactsInQuery = 0;

				ArrayList alreadyAssignedContacts = new ArrayList();

				foreach ( IContact c in contacts )
				{
					cmd.Parameters[ "@ContactID" ].Value = c.ID;
					cmd.Parameters[ "@ParentID" ].Value = srcGroup.ID;

					// A contact already in the destination is not relinked; instead its source
					// membership is removed afterwards through the public RemoveContactsFromGroup.
					// That call also updates the cache and raises its own event.
					if ( this.IsContactInGroup( c , dstGroup ) )
					{
						alreadyAssignedContacts.Add( c );
						continue;
					}
					else
					{
						// Find the ID of the field and add it to the internal queried statement
						int contactTableId;
						// The command returns the CONTACT_PARENTS row Id linking the contact to
						// the source group. No such row means the contact is not in the source
						// group, and the whole move throws.
						if ( !DbTableTools.ReadIntegerFieldFromParameterizedCommand( conn , cmd , out contactTableId ) )
						{
							throw new ApplicationException( "Contact " + c.ID + "does not belong to the source group " + srcGroup.ID );
						}
						else
						{
							query.Append( SQLFormatter.FormatIntegerCriteria( "Id" , contactTableId ) + " OR " );
							contactsInQuery++;

							// Membership updates go out in batches of 50 row Ids. The trailing "
							// OR " (4 characters) is trimmed before the criteria are wrapped in
							// parentheses.
							if ( contactsInQuery == 50 )
							{
								this.UpdateContactMembershipImpl( conn , "(" + query.ToString( 0 , query.Length - 4 ) + ")" , dstGroup.ID );
								query = new StringBuilder( "" );
								contactsInQuery = 0;
							}
						}
					}
				}

				// Flushes the final partial batch; for example, 120 moved contacts give updates of
				// 50, 50 and 20.
				if ( query.Length > 0 )
				{
					string sqlCriteria = "(" + query.ToString( 0 , query.Length - 4 ) + ")";
					this.UpdateContactMembershipImpl( conn , sqlCriteria , dstGroup.ID );
				}

				if ( alreadyAssignedContacts.Count > 0 )
					this.RemoveContactsFromGroup( (IContact[]) alreadyAssignedContacts.ToArray( typeof ( IContact ) ) , srcGroup );
			}
		}

		private bool IsContactInGroup( IContact c , IGroup group )
		{
			// Membership is read from the in-memory cache, not the database; GetGroupIdsForContact
			// expects the contact to be cached.
			int[] ids = this.GetGroupIdsForContact( c );
			foreach ( int id in ids )
				if ( id == group.ID ) return true;

			return false;
		}

		/// <summary>
		/// Find the group with this groupId and returns its name and parentGroupId. Note
		/// that this operation should only return 1 parent. If for some reason more than 
		/// one parent is returned, then this function throws an exception.
		/// </summary>
		/// <param name="groupId"></param>
		/// <param name="group"></param>
		/// <param name="parentGroupId"></param>
		/// <returns></returns>
		private bool GetGroupFields( int groupId , out IGroup group , out int parentGroupId )
		{
			group = null;
			parentGroupId = -1;
			OleDbDataReader rdr = null;
			OleDbCommand cmd = null;

			// test the connection
			using ( OleDbConnection conn = DbTools.OpenDatabaseConnection( this.dbSettings ) )
			{
				try
				{
					string strSQL = ContactsSQL.SelectGroup( groupId );
					cmd = new OleDbCommand( strSQL , conn );
					rdr = cmd.ExecuteReader();

					if ( rdr.HasRows == false )
						return false;

					// read the 1st row
					rdr.Read();
					group = new Group( groupId , (string) rdr[ "Name" ] );
					parentGroupId = (int) rdr[ "ParentGroupId" ];

					// Find the next set of fields. If any exist (i.e. rdr.Read() returns true)
					// then we have an exception.
					if ( rdr.Read() == true )
					{
						string groupName = group.Name;
						group = null;
						parentGroupId = -1;
						throw new ApplicationException( "Unexpected result: Group(" + groupId + ", " + groupName + "has more than one parents" );
					}

					return true;
				} 
				catch( Exception e )
				{
					Log.LogError( "ContactsService" , "Exception while retrieving groups." , e );
					throw e;
				}
				finally
				{
					if( rdr != null ) rdr.Close();
					if( cmd != null ) cmd.Dispose();
				}
			}
		}

		/// <summary>
		/// Determine whether a group exists with specified groupId.
		/// </summary>
		/// <param name="groupId"></param>
		/// <returns></returns>
		private bool GroupExists( int groupId )
		{
			// The root group has no GROUPS row, so its ID is always treated as existing.
			if ( groupId == this.RootGroupID )
				return true;

			int parentGroupId;
			IGroup grp;
			return this.GetGroupFields( groupId , out grp , out parentGroupId );
		}

		private void AddContactMembershipImpl( int contactId , int groupId )
		{
			int tableId = IDMaker.GetNextId();
			object[] rowData = new object[] { tableId , contactId , groupId };
			this.contactMembershipDataSet.AddRow( rowData );
		}

		private void UpdateContactMembershipImpl( OleDbConnection conn , string sqlCriteria , int parentGroupId )
		{
			string[] strSQL;
			{
				string[] myArray = { sqlCriteria };
				strSQL = myArray;
			}
			string[] strTableCols;
			{
				string[] myArray = { "ParentGroupId" };
				strTableCols = myArray;
			}
			object[] rowChanges;
			{
				object[] myArray = { parentGroupId };
				rowChanges = myArray;
			}
			DbTableTools.UpdateEntry( conn , "CONTACT_PARENTS" , strSQL , strTableCols , rowChanges );
		}
		#endregion

		#endregion
		#endregion

		#region DbSettings
		private DbSettings dbSettings;
		#endregion

		#region Holder
		private class GroupHolder
		{
			public IGroup group;
			public readonly ArrayList contactIds;
			public readonly ArrayList groupIds;

			public GroupHolder( IGroup group )
			{
				this.group = group;
				this.contactIds = new ArrayList();
				this.groupIds = new ArrayList();
			}
		}

		private class ContactHolder
		{
			public IContact contact;
			public readonly ArrayList groupIds;

			public ContactHolder( IContact contact, int groupId )
			{
				this.contact = contact;
				this.groupIds = new ArrayList( 1 );
				this.groupIds.Add( groupId );
			}

			public ContactHolder(IContact contact)
			{
				this.contact = contact;
				this.groupIds = new ArrayList( 0 );
			}
		}
		#endregion
	}
}
