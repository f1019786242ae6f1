/*
 * Dashboard action that dials an item's target as a phone number through DialService, with
 * description and verb text loaded from localized resources.
 */
using System.Resources;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.YA3.Services.DialService;

namespace SyriFen.YA3.Services.DashboardService {
	class DialNumberAction : SyriFen.YA3.Services.DashboardService.IDashboardAction {
		/// <summary>
		/// Looked up once, in the constructor, so DialService must be registered before this action
		/// is created.
		/// </summary>
		SyriFen.YA3.Services.DialService.DialService dialService;

		/// <summary>
		/// Constructor
		/// </summary>
		public DialNumberAction() {
			// look up DialService
			dialService = (SyriFen.YA3.Services.DialService.DialService)ServiceRegistry.Lookup(typeof(SyriFen.YA3.Services.DialService.DialService).FullName);
		}

		#region IDashboardAction Members
		/// <summary>
		/// The ID of this action
		/// </summary>
		public string Id {
			get {
				// Items name this key in their action attribute, and DashboardService registers
				// and finds the action by it.
				return "DialNumber";
			}
		}

		/// <summary>
		/// Performs the action with the specified paramaeter
		/// </summary>
		/// <param name="target"></param>
		public void PerformAction(string target) {
			// Hands the raw target string to DialService; nothing is checked here.
			dialService.Dial(target);
		}

		public SyriFen.YA3.Services.DashboardService.TargetType TargetType {
			get {
				return SyriFen.YA3.Services.DashboardService.TargetType.PhoneNumber;
			}
		}

		public string Description {
			get {
				return LocalizationHelper.LoadString("dashboardaction_dialdescription", ResourceHelper.GetResourceManager());
			}
		}

		/// <summary>
		/// BuildItemDescription puts this verb before the quoted target, e.g. verb plus target 555
		/// gives verb "555".
		/// </summary>
		public string Verb {
			get {
				return LocalizationHelper.LoadString("dashboardaction_dialverb", ResourceHelper.GetResourceManager());
			}
		}
		#endregion
	}
}
