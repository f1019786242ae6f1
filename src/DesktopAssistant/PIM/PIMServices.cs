/*
 * Boot-time service that loads the PIM sources saved in the store, adds the default sources, and
 * opens or configures each installed, configured source. Initialize also loads PIM resources for
 * the user's culture, runs the Lotus Notes and Act integration, hooks the Outlook not-responding
 * event, and creates the shared contact indexing manager and foreign key index. Shutdown saves the
 * indexing settings, stops indexing, writes all sources back to the store and cleans up views. The
 * static ContactIndexing and FKIndex properties stay null until Initialize has run.
 */
using System;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriFen.Controls;
using SyriFen.BootStrapper;
using SyriFen.Branding;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.PIMSearch;
using SyriFen.PIM;
using nh=SyriFen.PIM;
namespace SyriFen.DesktopAssistant.PIM {
	/// <summary>
	/// Defines a service for integration with the host application.
	/// </summary>
	[Bootable(BootableType.Service)]
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Prerequisite("SyriFen.Framework.LanguageService")]
	[Prerequisite("SyriFen.Contacts.ContactsService")]

	public class PIMServices : StandardService, IBootable {
	
		static StandardContactIndexingManager contactIndexingManager;
		static ForeignKeyIndex fkIndex;
		private ModalMessageBoxForm form;
		/// <summary>
		/// Gets the store service.
		/// </summary>
		internal static StoreService GetStore(){
			return (StoreService)SyriFen.Framework.App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
		}
		/// <summary>
		/// Gets the sources from store.
		/// </summary>
		private static ICollection GetSourcesFromStore(){
			// A missing store entry yields an empty list, so AddRange always gets a collection.
			ICollection col=(ICollection)GetStore()["PIMSources"];
			return col!=null ? col : new ArrayList();
		}
		/// <summary>
		/// Sets the sources in store.
		/// </summary>
		/// <param name="c">The source collection to store</param>
		public static void SetSourcesInStore(ICollection c){
			GetStore()["PIMSources"]=c;
		}
		
		public static StandardContactIndexingManager ContactIndexing{
			get{ return contactIndexingManager; }
		}
		
		/// <summary>
		/// Gets the fk index.
		/// </summary>
		/// <value>The fk index.</value>
		public static ForeignKeyIndex FKIndex{
			get{
				return fkIndex;
			}
		}
	
		#region IBootable Members
		/// <summary>
		/// Gets the ID string.
		/// </summary>
		/// <value>The ID.</value>
		public string ID {
			get {
				return "PIM Service";
			}
		}
		[DllImport("msi.dll", CharSet=CharSet.Auto)]
		static extern private int MsiLocateComponent (string component, StringBuilder path, ref   uint pathSize);
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize(){
			
			ICollection cs=GetSourcesFromStore();
			PIMViewSource.AddRange(cs);
			PIMViewSource.AddDefaultSources();
		
			// Passing true lets user overrides of the culture apply.
			System.Globalization.CultureInfo ci=new System.Globalization.CultureInfo(LanguageService.UserLanguageCode, true);
			PimResources.LoadCulture(ci);
			
			NotesIntegrator.IntegrateLotusNotes();
			IntegrateAct();
			foreach(PIMViewSource source in PIMViewSource.All) {
				// A source is touched only when installed and configured; act opens on a
				// background thread after its plugin listener starts, wab opens inline, and the
				// rest are only configured.
				if (source.Application.IsInstalled) {
					try{
						if(source.IsConfigured){
							Diagnostics.ConfigureSource(source);
							if(source.Name == "act"){
								ACTPluginHelper.Instance.StartListening();
								Thread Loader = new Thread(new ParameterizedThreadStart(OpenACTSource));
								// Marked as a background thread so a slow act open does not keep
								// the process alive.
								Loader.IsBackground = true;
								Loader.Start(source);
							}
							if(source.Name == "wab"){
								source.Open();
							}
						}
					}
					catch(PIMException ex){
						Log.LogException("PIMService",ex);
						continue;
					}
				}
			}

			PIMSources.OutlookEx.SourceNotResponding+=new EventHandler(On_OutlookEx_SourceNotResponding);
			
			// The manager is created after the sources are set up; its constructor reads saved
			// settings and registers the index service.
			contactIndexingManager=new StandardContactIndexingManager();
			fkIndex=new ForeignKeyIndex();
			started=true;
		}
		public static bool IsComponentInstalled(string uuid) {
			uint len=0;
			// A null buffer with length zero asks only for the state, and only a result of 3
			// counts as installed.
			int ret = MsiLocateComponent(uuid, null, ref len);
			return 3 == ret;
		}

		/// <summary>
		/// Shuts down this instance.
		/// </summary>
		public void Shutdown() {
			// Settings are saved before Dispose cancels indexing, and the sources are persisted
			// before views are cleaned up.
			contactIndexingManager.SaveSettings();
			contactIndexingManager.Dispose();
			SetSourcesInStore(PIMViewSource.All);
			PIMView.Cleanup();
			started=false;
		}
		#endregion

		private static void IntegrateAct() {
			if (PIMSources.Act.Application.IsInstalled) {
				string appPath = GetApplicationPath(@"Software\ACT\Install", "InstallPath");
				if (!string.IsNullOrEmpty(appPath)) {
					string pluginDirv9 = System.IO.Path.Combine(appPath,@"Plugins\CaldaNo.dll");
					string pluginDirv10 = System.IO.Path.Combine(appPath,@"Plugins\CaldaNo2.dll");
					Log.LogInfo("Act Integrator",pluginDirv10);
					// The warning appears only when neither plugin file exists under the install
					// path.
					if (!System.IO.File.Exists(pluginDirv9) && !System.IO.File.Exists(pluginDirv10)) {
						MessageHelper.ShowModalMessage("warninglowercase","warninguppercase","warningContactSynchronization%%Act!%%Act!%%Act!",String.Empty,ResourceHelper.GetResourceManager());
					}
				}
			}
		}

		internal static string GetApplicationPath(string keyPath, string keyName) {
			string appPath = string.Empty;
			using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath, false)) {
				if (key!=null) {
					appPath = key.GetValue(keyName) as string;
					// A missing key gives an empty string, a non-string value gives null, and a
					// path without a trailing separator gains one, so "C:\ACT" becomes "C:\ACT\".
					if (appPath!=null && !appPath.ToLower().EndsWith(System.IO.Path.DirectorySeparatorChar.ToString().ToLower()))
						appPath += System.IO.Path.DirectorySeparatorChar;
				}
			}
			return appPath;
		}
	
		private static void OpenACTSource(object viewSource)
		{
			PIMViewSource source=viewSource as PIMViewSource;
			try{
				source.Open();
			}catch(Exception ex){
				// Every exception is caught and logged, because an unhandled exception on this
				// thread would end the process.
				Log.LogException("PIMService",ex);
			}
		}

		private void On_OutlookEx_SourceNotResponding(object sender, EventArgs e) {
			// The message form is built once and reused, and each event shows it again.
			if (form==null){
				LanguageService.SetUserLanguageOnThread(Thread.CurrentThread);
				string str=LocalizationHelper.LoadString("outlook_not_responding", ResourceHelper.GetResourceManager());
				form=new ModalMessageBoxForm(str);
			}
			form.Show();
		}
	}
}
