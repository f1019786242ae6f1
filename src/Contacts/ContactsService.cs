/*
 * Contacts service that extends ContactManager and joins the boot sequence as a lazily created
 * singleton. The boot manager calls Powerup, which runs Initialize: if the database store service
 * is available, it sets the account id and attaches the store's database settings, then registers
 * itself in the service registry. Poweroff clears the started flag and unregisters. The started
 * flag, guarded by a lock on the type, gates ForceUpdate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Database;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;

namespace SyriFen.Contacts
{

    [Prerequisite( "SyriFen.Framework.StoreService" )]
    [Prerequisite( "SyriFen.Framework.DatabaseStoreService" )]
    [Bootable( BootableType.Service )]
    public class ContactsService : ContactManager, IContactsService, IBootable
    {

        //Events
        public event EventHandler OnForceUpdate;

        //Bootable
        public void Soldering( FastBootManager mgr )
        {
        }

        public bool Powerup( FastBootManager mgr )
        {
            ((IBootable)this).Initialize();
            // False when the store was unavailable or attaching the database threw, so the boot
            // manager can see the failure.
            return started;
        }

        public void Poweroff( FastBootManager mgr )
        {
            ((IBootable)this).Shutdown();
        }

        //Singleton
        private static ContactsService instance;
   
        //Private Data
        private bool started;
        
        /// <summary>
        /// The base gets the settings from GetNullSettings; Initialize later replaces them through
        /// SetDatabase.
        /// </summary>
        private ContactsService() : base( GetNullSettings() )
        {
            ForeignKeySize = 1024;
        }

        private static DbSettings GetNullSettings()
        {
            DbSettings dbs = new DbSettings();
            dbs.Path = "$$$Temp$$$.mdb";

            return dbs;
        }

        public static int PeersAccountId
        {
            get {  return 1; }
        }

        public void ForceUpdate()
        {
            // The event fires only while started and not during shutdown; it is raised
            // asynchronously.
            if ( started && !FastBootManager.Instance.IsShuttingDown )
            {
                if ( OnForceUpdate != null ) { Events.FireAsync( OnForceUpdate, this, EventArgs.Empty ); }
            }
        }

        public static ContactsService Instance
        {
            get
            {
                // The same type lock is taken by Initialize and Shutdown, so creation and
                // start/stop never interleave.
                lock ( typeof(ContactsService) )
                {
                    if ( instance == null )
                    {
                        instance = new ContactsService();
                    }
                    
                    return instance;
                }
            }
        }

        void IBootable.Initialize()
        {
            lock ( typeof(ContactsService) )
            {
                // Once started, repeat calls do nothing; a failed start leaves started false, so a
                // later call tries again.
                if ( !started )
                {
                    DatabaseStoreService dbss = (DatabaseStoreService)ServiceRegistry.Lookup( typeof(DatabaseStoreService).FullName );
                    if ( dbss.Available )
                    {
                        started = true;
                        
                        try
                        {
                            AccountId = PeersAccountId;
                            DbSettings settings = dbss.GetSettings();
                            SetDatabase( settings );
                        }
                        catch ( Exception e )
                        {
                            Log.LogError( "ContactsService", "Error occurred initializing Contact Service", e );
                            // Resetting the flag makes Powerup report failure and blocks
                            // ForceUpdate.
                            started = false;
                        }
                    }

                    // Registration happens even if the store was unavailable, with started left
                    // false.
                    ServiceRegistry.Add( GetType().FullName, this );
                }
            }
        }

        void IBootable.Shutdown()
        {  
            lock ( typeof(ContactsService) )
            {
                if ( started )
                {
                    started = false;
                }
                
                ServiceRegistry.Remove( GetType().FullName );
            }
        }

        string IBootable.ID
        {
            get { return "Contacts Service"; }
        }
    }

    public interface IContactsService : IContactManager
    {
        event EventHandler OnForceUpdate;
        void ForceUpdate();
    }

}
