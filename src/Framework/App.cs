using System.Collections;
using System.Drawing;

using SyriFen.Library;

namespace SyriFen.Framework
{
	/// <summary>
	/// The static App class. Every part reaches the registered services, the docking and
	/// property sheet managers, the licensed features and the main UI thread through it.
	/// </summary>
	public sealed class App
	{
		/// <summary>
		/// Holds objects by name.
		/// </summary>
		public sealed class Registry
		{
			private readonly Hashtable table = new Hashtable();

			public void Add(string name, object obj)
			{
				lock (this)
				{
					table[name] = obj;
				}
			}

			public void Remove(string name)
			{
				lock (this)
				{
					table.Remove(name);
				}
			}

			/// <summary>
			/// Returns null when nothing is registered under the name.
			/// </summary>
			public object Lookup(string name)
			{
				lock (this)
				{
					return table[name];
				}
			}

			public bool IsRegistered(string name)
			{
				lock (this)
				{
					return table.ContainsKey(name);
				}
			}
		}

		/// <summary>
		/// The running services, each registered under its full type name.
		/// </summary>
		public sealed class ServiceRegistry
		{
			private static readonly Registry registry = new Registry();

			private ServiceRegistry()
			{
			}

			public static void Add(string name, object service)
			{
				registry.Add(name, service);
			}

			public static void Remove(string name)
			{
				registry.Remove(name);
			}

			public static object Lookup(string name)
			{
				return registry.Lookup(name);
			}

			public static bool IsRegistered(string name)
			{
				return registry.IsRegistered(name);
			}
		}

		private static readonly Registry dockingManagerRegistry = new Registry();
		private static readonly Registry propertySheetManagerRegistry = new Registry();
		private static readonly FeatureTable featureTable = new FeatureTable();
		private static UIThread mainUIThread;
		private static Icon appIcon;
		private static bool isLite;

		private App()
		{
		}

		public static Registry DockingManagerRegistry
		{
			get { return dockingManagerRegistry; }
		}

		public static Registry PropertySheetManagerRegistry
		{
			get { return propertySheetManagerRegistry; }
		}

		public static FeatureTable FeatureTable
		{
			get { return featureTable; }
		}

		/// <summary>
		/// Created on first use; every caller gets the same thread.
		/// </summary>
		public static UIThread MainUIThread
		{
			get
			{
				lock (typeof(App))
				{
					if (mainUIThread == null)
					{
						mainUIThread = new UIThread("MainUIThread");
					}
				}
				return mainUIThread;
			}
		}

		public static Icon AppIcon
		{
			get { return appIcon; }
			set { appIcon = value; }
		}

		/// <summary>
		/// Set by licensing when only the base features are licensed.
		/// </summary>
		public static bool IsLite
		{
			get { return isLite; }
			set { isLite = value; }
		}
	}
}
