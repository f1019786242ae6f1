using System;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.KMCore;

namespace SyriFen.YA3.KMContactDisplayModule
{
	/// <summary>
	/// Keeps the knowledge management index naming contacts in the name format chosen in the
	/// client's appearance settings. The index raises KMNameDisplayFormatChanged, which open
	/// knowledge windows follow, whenever the format changes here.
	/// </summary>
	[Bootable(BootableType.Module)]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.KMCore.KMService")]
	public class KMContactDisplayModule : StandardService, IBootable
	{
		#region Singleton Construction
		private static KMContactDisplayModule instance;
		public static KMContactDisplayModule Instance
		{
			get
			{
				if( instance == null )
				{
					instance = new KMContactDisplayModule();
				}
				return instance;
			}
		}
		#endregion

		private AppSettingsService appSettingsService;
		private KMService kmService;

		#region IBootable Members

		public string ID
		{
			get
			{
				return "KM Contact Display Module";
			}
		}

		public void Initialize()
		{
			lock( this )
			{
				if( !started )
				{
					appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup( typeof( AppSettingsService ).FullName );
					kmService = (KMService)App.ServiceRegistry.Lookup( typeof( KMService ).FullName );

					kmService.KMIndex.NameDisplayFormat = appSettingsService.DefaultNameFormat;
					appSettingsService.Changed += new AppSettingsService.AppSettingsChangedEventHandler( OnAppSettingsChanged );
					started = true;
				}
				else
				{
					throw new ApplicationException( "KMContactDisplayModule object already initialized" );
				}
			}
		}

		public void Shutdown()
		{
			lock( this )
			{
				if( started )
				{
					appSettingsService.Changed -= new AppSettingsService.AppSettingsChangedEventHandler( OnAppSettingsChanged );
					started = false;
				}
			}
		}

		#endregion

		private void OnAppSettingsChanged( object sender, AppSettingsChangedEventArgs args )
		{
			// The index raises its change event only when the format really differs.
			kmService.KMIndex.NameDisplayFormat = appSettingsService.DefaultNameFormat;
		}
	}
}
