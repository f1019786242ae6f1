using System.IO;

using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Database;

namespace SyriFen.Framework
{
	/// <summary>
	/// Keeps the settings of the user's database in the store. By default it is the Access file
	/// ya.mdb beside the store file, created at boot when missing. Available tells whether the
	/// database could be opened.
	/// </summary>
	[Prerequisite( "SyriFen.Framework.StoreService" )]
	[Bootable( BootableType.Service )]
	public class DatabaseStoreService : StandardService, IBootable
	{
		private const string DatabaseFile = "ya.mdb";

		private static DatabaseStoreService instance;
		private StoreService storeService;
		private DbSettings settings;
		private bool available;

		private DatabaseStoreService()
		{
		}

		public static DatabaseStoreService Instance
		{
			get
			{
				lock ( typeof( DatabaseStoreService ) )
				{
					if ( instance == null )
					{
						instance = new DatabaseStoreService();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// True when the database of the settings opened at boot.
		/// </summary>
		public bool Available
		{
			get
			{
				lock ( this )
				{
					return available;
				}
			}
		}

		public DbSettings GetSettings()
		{
			lock ( this )
			{
				return settings;
			}
		}

		#region IBootable Members

		string IBootable.ID
		{
			get { return "Database Store Service"; }
		}

		void IBootable.Initialize()
		{
			lock ( this )
			{
				if ( !started )
				{
					storeService = ( StoreService ) App.ServiceRegistry.Lookup( typeof( StoreService ).FullName );

					settings = storeService[ GetType().FullName ] as DbSettings;
					if ( settings == null )
					{
						settings = new DbSettings();
						settings.DBType = 0;
						settings.Path = Path.Combine( Path.GetDirectoryName( StoreService.StoreLocation ), DatabaseFile );
					}

					if ( settings.DBType == 0 )
					{
						CreationResult result = DbTools.CreateDatabase( Path.GetDirectoryName( settings.Path ), Path.GetFileName( settings.Path ) );
						if ( result.Result == CreationResultEnum.Failed )
						{
							Log.LogWarning( "DatabaseStoreService", "Could not create the database " + settings.Path );
						}
					}
					available = settings.TestSettings();

					App.ServiceRegistry.Add( GetType().FullName, this );
					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock ( this )
			{
				if ( started )
				{
					started = false;
					storeService[ GetType().FullName ] = settings;
					App.ServiceRegistry.Remove( GetType().FullName );
				}
			}
		}

		#endregion
	}
}
