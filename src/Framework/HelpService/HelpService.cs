using System;
using System.Diagnostics;
using System.IO;

using SyriFen.Application;
using SyriFen.BootStrapper;

namespace SyriFen.Framework.HelpService
{
	/// <summary>
	/// Serves the "ShowHelp" action: the windows run it with the name of a help page
	/// (e.g. "CallRecv.html"), or an empty name for the start page, and the page is opened from
	/// the help folder beside the program.
	/// </summary>
	[Prerequisite( "SyriFen.Framework.ActionListService" )]
	[Bootable( BootableType.Service )]
	public class HelpService : StandardService, IBootable
	{
		private const string ShowHelpAction = "ShowHelp";
		private const string HelpFolder = "help";
		private const string StartPage = "index.html";

		private static HelpService instance;
		private ActionListService actionListService;

		private HelpService()
		{
		}

		public static HelpService Instance
		{
			get
			{
				lock ( typeof( HelpService ) )
				{
					if ( instance == null )
					{
						instance = new HelpService();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// The folder that holds the help pages.
		/// </summary>
		public string HelpDirectory
		{
			get { return Path.Combine( AppDomain.CurrentDomain.BaseDirectory, HelpFolder ); }
		}

		/// <summary>
		/// Opens the given page of the help, or its start page when the name is empty.
		/// </summary>
		public void ShowHelp( string topic )
		{
			if ( topic == null || topic.Length == 0 )
			{
				topic = StartPage;
			}
			string page = Path.Combine( HelpDirectory, topic );
			if ( !File.Exists( page ) )
			{
				Log.LogWarning( "HelpService", "Help page not found: " + page );
				return;
			}
			try
			{
				// Mono opens no document by itself: on Unix the desktop's opener shows the page.
				if ( System.Environment.OSVersion.Platform == PlatformID.Unix )
					Process.Start( "xdg-open", "\"" + page + "\"" );
				else
					Process.Start( page );
			}
			catch ( Exception e )
			{
				Log.LogError( "HelpService", "Could not open the help page " + page, e );
			}
		}

		private void ShowHelpActionHandler( object initiator, params object[] args )
		{
			string topic = ( args != null && args.Length > 0 ) ? args[ 0 ] as string : null;
			ShowHelp( topic );
		}

		#region IBootable Members

		string IBootable.ID
		{
			get { return "Help Service"; }
		}

		void IBootable.Initialize()
		{
			lock ( this )
			{
				if ( !started )
				{
					actionListService = ( ActionListService ) App.ServiceRegistry.Lookup( typeof( ActionListService ).FullName );
					actionListService.RegisterAction( ShowHelpAction, new ActionListService.ActionHandler( ShowHelpActionHandler ) );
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
					App.ServiceRegistry.Remove( GetType().FullName );
					actionListService.UnregisterAction( ShowHelpAction );
					started = false;
				}
			}
		}

		#endregion
	}
}
