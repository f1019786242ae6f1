/*
 * Holds process-wide shared objects and settings in static fields. Three Registry instances and a
 * FeatureTable exist from class initialization, the UIThread is created on first request, and the
 * name, icon and folder names are set and read by callers.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Utilities;


namespace SyriFen.Application
{
	/// <summary>This is the static App class. It is used by the everything to get
	/// to the objects they need to work together.</summary>
	public sealed class App
	{
		/// <summary>
		/// Each registry is a separate instance, so an entry added to one is not visible through
		/// the others.
		/// </summary>
		private static Registry     serviceRegistry           = new Registry();
		private static Registry     dockingManagersRegistry   = new Registry();
		private static Registry     propertySheetManagerRegistry   = new Registry();
		private static FeatureTable featureTable              = new FeatureTable();
		private static SyriFen.Library.UIThread     mainUIThread              = null;
		private static Icon         appIcon                   = null;
		private static string       appDisplayName            = string.Empty;
		private static string       appDataCompanyName        = string.Empty;
		private static string       appDataProductName        = string.Empty;


		private App()
		{ 
			// We don't need a default constructor
		}


		public static Registry ServiceRegistry
		{
			get{return serviceRegistry;}
		}
		public static Registry DockingManagerRegistry
		{
			get {return dockingManagersRegistry;}
		}
		public static Registry PropertySheetManagerRegistry
		{
			get {return propertySheetManagerRegistry;}
		}
		public static FeatureTable FeatureTable
		{
			get{return featureTable;}
		}
		public static SyriFen.Library.UIThread MainUIThread
		{
			get
			{ 
				// Locking on typeof(App) makes concurrent first calls create just one UIThread;
				// later calls return that same instance.
				lock(typeof(App)){if (mainUIThread == null){mainUIThread = new SyriFen.Library.UIThread("MainUIThread");}}

				return mainUIThread;
			}
		}
		public static string Version
		{
			get
			{
				// Reads the entry assembly's version, not this one's; ToString(4) yields all four
				// parts, such as 2.1.5.0.
				Version version = Assembly.GetEntryAssembly().GetName().Version;
				return version.ToString(4);
			}
		}
		public static string Name
		{
			get{return appDisplayName;}
			set{appDisplayName = value;}
		}
		public static Icon AppIcon
		{
			get
			{
				return App.appIcon;
			}
			set
			{
				appIcon = value;
			}
		}
		public static string AppDataCompanyName
		{
			get{return appDataCompanyName;}
			set
			{
				// Null is stored as an empty string, so the getter never returns null.
				if (value == null){appDataCompanyName = string.Empty;}else {appDataCompanyName = value;}
			}
		}
		public static string AppDataProductName
		{
			get{return appDataProductName;}
			set
			{
				if (value == null){appDataProductName = string.Empty;}else {appDataProductName = value;}
			}
		}
	}

}
