using System;
using System.Collections;

using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.KMCore;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;
using SyriFen.YA3.ContactResolver;

namespace SyriFen.YA3.KnowledgeManagement
{
	/// <summary>
	/// Call handler that opens the knowledge window of the caller when a call comes in, if the
	/// knowledge popup is switched on in the knowledge management settings and for the line. The
	/// caller is looked up through the contact resolver; only a single matching contact is shown.
	/// </summary>
	public class KMPopupModule : ICallHandler
	{
		public bool DefaultPhoneOnly
		{
			get { return true; }
		}

		public void OnNewCall(ICall call)
		{
			new CallWatch(call);
		}

		/// <summary>
		/// Follows one call: the first offering looks the caller up, and the end of the call drops
		/// the lookup.
		/// </summary>
		private class CallWatch
		{
			private ICall call;
			private ContactResolverService resolver = null;
			private bool shown = false;

			public CallWatch(ICall call)
			{
				this.call = call;
				call.Offering += new StatusChangeEventHandler(OnOffering);
				call.Disconnected += new StatusChangeEventHandler(OnDisconnected);
			}

			private static bool PopupEnabled
			{
				get
				{
					KMService kmService = App.ServiceRegistry.Lookup(typeof(KMService).FullName) as KMService;
					return kmService != null && kmService.KMIndex != null
						&& kmService.KMIndex.KMIndexSettings.EnableKMPopup;
				}
			}

			private void OnOffering(object sender, StatusChangeEventArgs args)
			{
				// One lookup per call, however often it is offered.
				call.Offering -= new StatusChangeEventHandler(OnOffering);

				// The line's KM choice on the Call notification page, offered while the popup is on.
				if (!PopupEnabled || !AppSettingsService.Instance.ScreenPopInfoTable[call.Extension].KnowledgeManagementPopup
					|| args.CallData == null || args.CallData.Parties.Length == 0)
				{
					return;
				}

				lock(this)
				{
					resolver = (ContactResolverService)App.ServiceRegistry.Lookup(typeof(ContactResolverService).FullName);
					Result result = resolver.ResolveParty(args.CallData.Parties[0], new ResolvedDelegate(OnResolved));
					// A cached contact is resolved at once, and no callback follows.
					if (result.Resolved)
					{
						OnResolved(result);
					}
				}
			}

			private void OnResolved(Result result)
			{
				lock(this)
				{
					if (shown || !result.Resolved || result.MultipleMatches || result.Contacts.Length != 1)
					{
						return;
					}
					shown = true;
				}

				ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				actionListService.ExecuteAction("ShowKMWindow", this, new object[] { result.Contacts[0] });
			}

			private void OnDisconnected(object sender, StatusChangeEventArgs args)
			{
				call.Offering -= new StatusChangeEventHandler(OnOffering);
				call.Disconnected -= new StatusChangeEventHandler(OnDisconnected);

				lock(this)
				{
					if (resolver != null)
					{
						resolver.Unsubscribe(new ResolvedDelegate(OnResolved));
						resolver = null;
					}
				}
			}
		}
	}
}
