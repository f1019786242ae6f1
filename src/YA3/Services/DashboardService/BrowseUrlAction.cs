/*
 * Opens a dashboard item's web address with the system's default handler, first adding an http
 * scheme to bare addresses; its verb and description are localized resource strings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using SyriFen.Library;

namespace SyriFen.YA3.Services.DashboardService {
	class BrowseUrlAction : IDashboardAction {
		#region IDashboardAction Members

		public string Id {
			get {
				// DashboardService registers the action under this key, and Execute picks it for
				// items whose ActionId equals it.
				return "BrowseUrl";
			}
		}

		public void PerformAction(string target) {
			try {
				if (target.IndexOf("://") < 0 && !target.StartsWith("http:")) {
					target = "http://" + target;
				}
				// Mono opens no page by itself: on Unix the desktop's opener shows it.
				if (System.Environment.OSVersion.Platform == PlatformID.Unix)
					Process.Start("xdg-open", "\"" + target + "\"");
				else
					new Process { StartInfo = { FileName = target } }.Start();
			} catch (Win32Exception e) {
				// Launch failures surface to callers as ApplicationException.
				throw new ApplicationException("Could not open URL.", e);
			}
		}

		public TargetType TargetType {
			get {
				return TargetType.WebAddress;
			}
		}

		public string Description {
			get {
				return LocalizationHelper.LoadString("dashboardaction_browsedescription", ResourceHelper.GetResourceManager());
			}
		}

		public string Verb {
			get {
				return LocalizationHelper.LoadString("dashboardaction_browseverb", ResourceHelper.GetResourceManager());
			}
		}

		#endregion
	}
}
