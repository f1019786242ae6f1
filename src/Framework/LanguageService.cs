using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Threading;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Configuration;
using System.Collections.Specialized;

using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.Framework
{
	[Prerequisite( "SyriFen.Framework.StoreService" )]
	[Bootable( BootableType.Service )]
	public class LanguageService : StandardService, IBootable
	{
		#region Member Variables

		/// <summary>
		/// The language code is saved in this file in the roaming user data directory. Save writes
		/// it at shutdown and GetLanguageCode reads it back.
		/// </summary>
		private static readonly string storagePath = Win32Utility.RoamableUserDataDirectory + @"\yalang.txt";

		private Language currentLanguage;
		private string currentServerLanguageName;
		/// <summary>
		/// ThreadProc sets this once the installed languages are gathered. Readers wait on it with
		/// a timeout (6 or 60 seconds) and return a fallback if it is not set in time.
		/// </summary>
		private ManualResetEvent finishedConfiguration;
		private Hashtable installedLanguages;
		private Language startupLanguage;
		private string storedServerLanguageName;
		private StoreService storeService;
		private ArrayList supportedLanguages;

		/// <summary>
		/// These are the codes offered besides English. GetSupportedLanguages adds English
		/// separately.
		/// </summary>
		private static readonly string[] supportedLanguageCodes = new string[] {
			"nl-NL",
			"fr-CA",
			"de-DE",
			"pt-PT",
			"it-IT",
			"es-MX",
			"fr-FR",
			"es-ES",
			"zh-CN",
			"zh-TW",
            "en-GB"
		};

		/// <summary>
		/// This caches the saved code for all static lookups. Once it is non-empty, the storage
		/// file is not read again.
		/// </summary>
		private static string languageCode;
		private static LanguageService instance = null;

		#endregion

		#region Private Classes

		/// <summary>
		/// WaitCallback takes a single object, so the worker's arguments travel together in this
		/// class.
		/// </summary>
		private class StateInfo
		{
			public readonly string defaultLanguageName;
			public readonly ManualResetEvent finishedConfiguration;
			public readonly Hashtable installedLanguages;

			public StateInfo( string defaultLanguageName, 
				ManualResetEvent finishedConfiguration, Hashtable installedLanguages )
			{
				this.defaultLanguageName = defaultLanguageName;
				this.finishedConfiguration = finishedConfiguration;
				this.installedLanguages = installedLanguages;
			}
		}

		#endregion

		#region Accessor Methods

		public string ServerLanguage
		{
			set
			{
				// If the installed languages are not ready within 6 seconds, the server value is
				// dropped and no language is chosen.
				if ( !finishedConfiguration.WaitOne( 6000, false ) )
					return;

				// Only accept the language name if it is one that we have installed
				// and we are not currently in offline mode. Either way, the current
				// and startup languages are then reinitialized.
				OfflineService os = (OfflineService) App.ServiceRegistry.Lookup( typeof( OfflineService ).FullName );
				// A rejected name leaves currentServerLanguageName as it was (null until one is
				// accepted). The languages are still chosen again below.
				if ( IsInstalled( value ) && ( os != null ) && !os.GetOffline() )
					currentServerLanguageName = value;
				InitStartupAndCurrentLanguage();
			}
		}

		public Language CurrentLanguage
		{
			get
			{
				// If we can't finish the configuration, then we want to return
				// something, so we're going to return our default language.
				if ( !finishedConfiguration.WaitOne( 6000, false ) )
					return new Language( "English", "" );

				if ( currentLanguage == null )
					return new Language( "English", "" );

				// This hands out a clone so callers cannot change the service's own Language.
				return ( Language ) currentLanguage.Clone();
			}
		}

		public Language StartupLanguage
		{
			get
			{
				// If we can't finish the configuration, then we want to return
				// something, so we're going to return our default language.
				if ( !finishedConfiguration.WaitOne( 6000, false ) )
					return new Language( "English", "" );

				if ( startupLanguage == null )
					return new Language( "English", "" );

				return ( Language ) startupLanguage.Clone();
			}

			set
			{
				// If we can't finish the configuration, then don't set the startupLanguage
				if ( !finishedConfiguration.WaitOne( 6000, false ) )
					return;

				// This stores a clone, so the caller's object can change later without effect. The
				// value must not be null.
				startupLanguage = ( Language ) value.Clone();
			}
		}


		/// <summary>
		/// Get the saved user language code from saved data (yalang.txt), or else the YA.exe.config file.
		/// </summary>
		/// <remarks>
		/// Does some sanity checking on the language code saved in yalang.txt. If the saved value is not
		/// a valid culture, the setting in the YA.exe.config file is used instead, and failing that an
		/// empty string is returned.
		/// </remarks>
		public static string UserLanguageCode
		{
			get
			{
				return GetSavedLanguageCode();
			}
		}

		/// <summary>
		/// Gets the code of the current language.
		/// </summary>
		public string CurrentLanguageCode
		{
			get
			{
				// If we can't finish the configuration, just return an empty string.
				if ( !finishedConfiguration.WaitOne( 60000, false ) )
					return "";

				if ( currentLanguage != null )
				{
					return currentLanguage.Code;
				}

				return "";
			}
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// This runs on a pool thread. The event is set only after the table is filled, so waiters
		/// see the complete table. If the scan throws, the event is never set and every waiter
		/// times out.
		/// </summary>
		private static void ThreadProc( Object stateInfo )
		{
			StateInfo args = ( StateInfo ) stateInfo;

			InitInstalledLanguages( args.defaultLanguageName, args.installedLanguages );
			args.finishedConfiguration.Set();
		}

		private static void InitInstalledLanguages( string defaultLanguageName, IDictionary installedLanguages )
		{
			string[] foundLanguages = LocalizationHelper.GetInstalledLanguages( AssemblyTools.ApplicationPath() );

			foreach ( string languageCode in foundLanguages )
			{
				string languageName = LocalizationHelper.GetLanguageName( languageCode );
				// The table is keyed by display name. If two codes give the same name, the later
				// one wins.
				installedLanguages[ languageName ] = new Language( languageName, languageCode );
			}

			// The default language is always added, even when no translation directory is found.
			installedLanguages[ defaultLanguageName ] =
				new Language( defaultLanguageName, LocalizationHelper.GetLanguageCode( defaultLanguageName ) );
		}

		#endregion

		#region Member Methods

		/// <summary>
		/// Sets the current culture on the thread.
		/// </summary>
		public void SetCurrentLanguageOnThread( Thread thread )
		{
			if ( !finishedConfiguration.WaitOne( 60000, false ) )
				return;

			// If the language for the current thread is different from the language for our service, change it
			if ( ( thread.CurrentCulture.Name != thread.CurrentUICulture.Name )
				|| ( thread.CurrentCulture.Name != currentLanguage.Code ) )
			{
				CultureInfo newCi = new CultureInfo( currentLanguage.Code, true );
				CultureInfo newUiCi = new CultureInfo( currentLanguage.Code, true );

				thread.CurrentCulture = newCi;
				thread.CurrentUICulture = newUiCi;
			}
		}

		public static void SetUserLanguageOnThread(Thread thread)
		{
			// When this thread is working in conjunction w/
			// PersistData, it's important that the current culture and current UI culture we're using for the thread
			// is the same as what is specified on the general tab of the Regional Options tab in Win2k and WinXP.
			// The underlying .Net methods use this setting rather than just defaulting to whatever the last
			// setlocale() call was made with like Win32.
			// This sets this up so that DateTime.ToString's will have the right formatting, for example.
			try
			{
				// An invalid code throws here, before either culture is assigned, so the thread
				// keeps both of its old cultures.
				CultureInfo ci = new CultureInfo(UserLanguageCode, true);
				CultureInfo uici = new CultureInfo(UserLanguageCode, true);
				Thread.CurrentThread.CurrentCulture = ci;
				Thread.CurrentThread.CurrentUICulture  = uici;
			}
			catch (Exception e)
			{
				Log.LogError("LanguageService", "Exception thrown while trying to set culture on thread.", e);
			}
		}

		public Language[] GetInstalledLanguages()
		{
			// If we can't finish the configuration, then we want to return
			// something, so we're going to return null.
			if ( !finishedConfiguration.WaitOne( 6000, false ) )
				return null;

			Language[] l = new Language[ installedLanguages.Count ];
			ArrayList ls = new ArrayList( installedLanguages.Values );
			ls.Sort();
			ls.CopyTo( l );

			return l;
		}

		public Language[] GetSupportedLanguages()
		{
			// The list is built once and cached. Each call copies it into a new array, so callers
			// cannot change the cache.
			if ( supportedLanguages == null )
			{
				supportedLanguages = new ArrayList();
				supportedLanguages.Add( new Language( "English", LocalizationHelper.GetLanguageCode( "English" ) ) );

				foreach ( string languageCode in supportedLanguageCodes )
				{
					string languageName = LocalizationHelper.GetLanguageName( languageCode );
					supportedLanguages.Add( new Language( languageName, languageCode ) );
				}
				supportedLanguages.Sort();
			}

			Language[] l = new Language[ supportedLanguages.Count ];
			supportedLanguages.CopyTo( l );
			return l;
		}

		public CultureInfo GetOSMatchingCultureInfo()
		{
			CultureInfo OSCulture = CultureInfo.InstalledUICulture;

			Language[] installedLangs = GetInstalledLanguages();
			if ( installedLangs == null )
				return CultureInfo.InvariantCulture;
			foreach ( Language lang in installedLangs )
			{
				if ( lang.Code == OSCulture.Name )
				{
					return OSCulture;
				}
			}
			// If there is no exact match, the first installed code with the same two-letter
			// language is used, in sorted order. For example, an OS culture of fr-BE picks an
			// installed fr-CA or fr-FR.
			foreach ( Language lang in installedLangs )
			{
				if ( lang.Code.StartsWith( OSCulture.TwoLetterISOLanguageName ) )
				{
					return new CultureInfo( lang.Code, true );
				}
			}
			return CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// Initializes the current and startup Language objects.
		/// </summary>
		private void InitStartupAndCurrentLanguage()
		{
			// No server language has been accepted, so the saved user choice is used without
			// checking that it is installed.
			if ( currentServerLanguageName == null )
			{
				currentLanguage = new Language( GetSavedLanguageName(), GetSavedLanguageCode() );
				startupLanguage = new Language( GetSavedLanguageName(), GetSavedLanguageCode() );

				LocalizationHelper.SetCurrentCulture( new CultureInfo( currentLanguage.Code, true ) );
			}
			else
			{
				string chosenLanguageName = "";
				string userLanguageName = GetSavedLanguageName();

				// If the server language has changed since it was last stored, it wins over the
				// user's saved choice. Otherwise the user's choice wins. For example, with stored
				// French, server German and user Spanish, the result is German. With server French
				// it is Spanish.
				if ( currentServerLanguageName != storedServerLanguageName )
				{
					if ( currentServerLanguageName.Length != 0 )
						chosenLanguageName = currentServerLanguageName;
					else if ( userLanguageName.Length != 0 )
						chosenLanguageName = userLanguageName;
					else if ( storedServerLanguageName.Length != 0 )
						chosenLanguageName = storedServerLanguageName;
				}
				else
				{
					if ( userLanguageName.Length != 0 )
						chosenLanguageName = userLanguageName;
					else if ( currentServerLanguageName.Length != 0 )
						chosenLanguageName = currentServerLanguageName;
					else if ( storedServerLanguageName.Length != 0 )
						chosenLanguageName = storedServerLanguageName;
				}

				// If no name was chosen or the chosen one is not installed, English is used.
				if ( chosenLanguageName.Length == 0 || !IsInstalled( chosenLanguageName ) )
					chosenLanguageName = "English";

				string chosenLanguageCode = LocalizationHelper.GetLanguageCode( chosenLanguageName );

				currentLanguage = new Language( chosenLanguageName, chosenLanguageCode );
				startupLanguage = new Language( chosenLanguageName, chosenLanguageCode );

				LocalizationHelper.SetCurrentCulture( new CultureInfo( currentLanguage.Code, true ) );
			}
		}

		private bool IsInstalled( string languageName )
		{
			ArrayList al = new ArrayList( installedLanguages.Keys );

			return al.Contains( languageName );
		}

		private static string GetSavedLanguageName()
		{
			return LocalizationHelper.GetLanguageName( GetSavedLanguageCode() );
		}

		/// <summary>
		/// The lookup order is the cached or file value, then the "language" key of the YASettings
		/// config section, then an empty string.
		/// </summary>
		private static string GetSavedLanguageCode()
		{
			// Try to use the cache if possible, in case we've already set it somewhere else.
			languageCode = GetLanguageCode();

			if ( languageCode != null )
			{
				// An empty saved code stands for English.
				if ( languageCode == string.Empty )
				{
					return LocalizationHelper.GetLanguageCode( "English" );
				}
				
				if ( LocalizationHelper.IsDotNetCulture( languageCode ) )
				{
					return languageCode;
				}

				Log.LogWarning( "LanguageService", "The language code " + languageCode + " found in " +
					storagePath + " is invalid. Using alternate value." );
			}
			
			// if we can't find it in the location YA 0.6.0-0.7.2 used, check in the appropriate .config file settings
			NameValueCollection customSettingValues = ConfigurationManager.GetSection( "YASettings" ) as NameValueCollection;
			if ( customSettingValues != null )
			{
				languageCode = customSettingValues["language"];
			}

			if ( languageCode != null )
			{
				if ( !LocalizationHelper.IsDotNetCulture( languageCode ) )
				{
					Log.LogWarning( "LanguageService", "The language code " + languageCode + " found in " +
						"the YA.exe.config file is invalid. Using alternate value." );
				}
				else
				{
					return languageCode;
				}
			}
			
			// if we can't find it in the location YA 0.6.0-0.7.2 used or in the app.config file, return empty
			return string.Empty;
		}


		private static string GetLanguageCode()
		{
			if ( languageCode == null || languageCode.Length == 0 )
			{
				if ( !File.Exists( storagePath ) )
				{
					// if we can't find it, just return null. the custom settings are contained in the .config file
					return null;
				}

				if ( languageCode == null )
				{
					// After the IsSoap probe, the position is reset so the plain-text first line
					// is read from the start.
					using ( FileStream file = new FileStream( storagePath, FileMode.Open, FileAccess.Read, FileShare.None ) )
					{
						if ( !PersistData.IsSoap( file ) )
						{
							// old, broken yalang.txt file - get the name from it manually and move along.
							file.Position = 0;
							using ( StreamReader sr = new StreamReader( file ) )
							{
								languageCode = sr.ReadLine();
							}
						}
					}
				}

				if ( languageCode == null )
				{
					// This is reached only when the file is in SOAP format.
					languageCode = PersistData.Load( storagePath ) as string;
				}
			}

			return languageCode;
		}

		private LanguageService()
		{
		}

		#endregion

		#region IBootable Methods

		/// <summary>
		/// Gets the well known service instance that can be used.
		/// </summary>
		public static LanguageService Instance
		{
			get
			{
				if ( instance == null )
				{
					instance = new LanguageService();
				}
				return instance;
			}
		}

		string IBootable.ID
		{
			get
			{
				return "Language";
			}
		}

		void IBootable.Initialize()
		{
			lock ( this )
			{
				if ( !started )
				{
					// Accessors wait on this event, so it must exist before the service is
					// registered below.
					finishedConfiguration = new ManualResetEvent( false );
					storeService = ( StoreService ) App.ServiceRegistry.Lookup(
						typeof( StoreService ).FullName );

					// currentLanguage stays this placeholder until ServerLanguage is set and
					// InitStartupAndCurrentLanguage runs.
					currentLanguage = new Language();
					installedLanguages = new Hashtable();

					// Get the previously stored server language from offline storage; we'll only use this
					// if we go offline without having a server language for some reason.
					storedServerLanguageName = StringTools.NotNull( storeService[ GetType().FullName + "::storedServerLanguage" ] as string );

					StateInfo initializers = new StateInfo( "English", finishedConfiguration, installedLanguages );

					// Local environment work
					ThreadPool.QueueUserWorkItem( new WaitCallback( ThreadProc ), initializers );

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
					// The stored server language is replaced only if one was accepted this
					// session. Otherwise the previous value stays.
					if ( currentServerLanguageName != null )
					{
						storedServerLanguageName = currentServerLanguageName;
						if ( storeService != null )
						{
							storeService[ GetType().FullName + "::storedServerLanguage" ] = storedServerLanguageName;
						}
					}

					if ( startupLanguage != null )
					{
						// The startup language is saved, not the current one, so a StartupLanguage
						// change takes effect at the next launch.
						Save( storagePath, startupLanguage.Code );
					}

					App.ServiceRegistry.Remove( GetType().FullName );

					started = false;
				}
			}
		}

		#endregion

		private static void Save( string path, string code )
		{
			// FileMode.Create truncates any earlier contents. The code is written as a single
			// plain-text line, which GetLanguageCode reads first.
			using ( FileStream file = new FileStream( path, FileMode.Create, FileAccess.Write, FileShare.None ) )
			{
				using ( StreamWriter streamWriter = new StreamWriter( file ) )
				{
					streamWriter.WriteLine( code );
				}
			}
		}
	}
}
