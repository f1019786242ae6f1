using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using SyriFen.Library;

namespace SyriFen.YA3.Services.DashboardService {
	class ExploreFolderAction : IDashboardAction {
		#region IDashboardAction Members

		public string Id {
			get {
				return "ExploreFolder";
			}
		}

		public void PerformAction(string parameter) {
			try {
				// A path that is not an existing directory is ignored, so nothing starts and no
				// exception is raised.
				if (Directory.Exists(parameter)) {
					// Starting a folder path through the shell opens it in a file browser window;
					// Mono opens no folder by itself: on Unix the desktop's opener shows it.
					if (System.Environment.OSVersion.Platform == PlatformID.Unix)
						Process.Start("xdg-open", "\"" + parameter + "\"");
					else
						new Process { StartInfo = { FileName = parameter } }.Start();
				}
			} catch (Win32Exception e) {
				// Launch failures surface to callers as ApplicationException.
				throw new ApplicationException("Could not open folder.", e);
			}
		}

		public TargetType TargetType {
			get {
				return TargetType.FolderPath;
			}
		}

		public string Description {
			get {
				return LocalizationHelper.LoadString("dashboardaction_exploredescription", ResourceHelper.GetResourceManager());
			}
		}

		public string Verb {
			get {
				return LocalizationHelper.LoadString("dashboardaction_exploreverb", ResourceHelper.GetResourceManager());
			}
		}

		#endregion
	}
}
