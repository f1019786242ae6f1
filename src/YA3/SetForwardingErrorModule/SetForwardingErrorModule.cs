/*
 * Listens for the phone device's set-forwarding error event and turns each recognised error code
 * into an error message shown through the ActionListService. Initialize subscribes to the device
 * in YAApplication.Phone and keeps it in a field, so Shutdown detaches from that same object. An
 * Unknown code reports a failed clear. Conditional and unconditional failures report a failed set
 * and, once the user acknowledges the message, open the call forward profiles property sheet. Each
 * report is skipped when no ActionListService is registered.
 */
using System;
using System.Windows.Forms;

using SyriFen.Framework;
using SyriFen.YA3;
using SyriFen.Telephony;
using SyriFen.BootStrapper;

namespace SyriFen.YA3.SetForwardingErrorModule
{
	[BootableAttribute(BootableType.Module), PrerequisiteAttribute("SyriFen.YA3.AppSettingsService"), PrerequisiteAttribute("SyriFen.Telephony.TelephonyControllerService")]
	public class SetForwardingErrorModule : StandardService, IBootable
	{
		#region Singleton Construction
		private static SetForwardingErrorModule instance;
		public static SetForwardingErrorModule Instance
		{
			get
			{
				if( instance == null )
				{
					instance = new SetForwardingErrorModule();
				}
				return instance;
			}
		}
		#endregion

		/// <summary>
		/// Device the handler was attached to; it stays null when no phone was found, which makes
		/// unsubscribing a no-op.
		/// </summary>
		private IDevice device;

		#region IBootable Members

		public string ID
		{
			get
			{
				return "Set Forwarding Error Module";
			}
		}

		/// <summary>
		/// Subscribes once under the instance lock and sets the started flag; a second call throws
		/// ApplicationException. The flag is set even when no phone exists, and in that case
		/// nothing is subscribed.
		/// </summary>
		public void Initialize()
		{
			lock( this )
			{
				if( !started )
				{
					SubscribeSetForwardingError();
					started = true;
				}
				else
				{
					throw new ApplicationException( "SetForwardingErrorModule object already initialized" );
				}
			}
		}

		#endregion
		
		public void Shutdown()
		{
			// Returns without doing anything unless feature table entry 14 is enabled. Otherwise
			// it detaches under the same lock Initialize uses and clears the started flag, so a
			// later Initialize can run again.
			if( !App.FeatureTable[14].Enabled )
				return;

			lock( this )
			{
				if( started)
				{
					UnSubscribeSetForwardingError();
					started = false;
				}
			}
		}

		#region Device Event Handlers
		
		private void SubscribeSetForwardingError()
		{
			// The device is captured here rather than read again at shutdown, so the handler is
			// removed from the device it was added to.
			device = YAApplication.Phone;
			if( device != null )
			{
				device.SetForwardingErrorOccurred += new SetForwardingErrorHandler( OnDeviceSetForwardingError );
			}
		}

		private void UnSubscribeSetForwardingError()
		{
			if( device != null )
			{
				// A new delegate with the same target and method compares equal, so -= removes the
				// handler added in SubscribeSetForwardingError.
				device.SetForwardingErrorOccurred -= new SetForwardingErrorHandler( OnDeviceSetForwardingError );
				device = null;
			}
		}

		private void ReportUnconditionalSetforwardError()
		{
			if( App.ServiceRegistry.IsRegistered( typeof(ActionListService).FullName ) )
			{
				ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup( typeof(ActionListService).FullName );
				// Passing the acknowledgement callback makes the profiles property sheet open
				// after the user dismisses this message.
				actionListService.ExecuteAction(
					"ShowMessage", 
					this, 
					"errorlowercase",
					"erroruppercase",
					"unabletosetcallforwarding#\\n#pleaseverifyunconditionalforwarddestinations",
					string.Empty,
					new EventHandler( OnSetForwardingErrorAcknowledged )
					);
			}
		}

		private void ReportConditionalSetforwardError()
		{
			if( App.ServiceRegistry.IsRegistered( typeof(ActionListService).FullName ) )
			{
				ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup( typeof(ActionListService).FullName );
				actionListService.ExecuteAction(
					"ShowMessage", 
					this, 
					"errorlowercase",
					"erroruppercase",
					"unabletosetcallforwarding#\\n#pleaseverifyconditionalforwarddestinations",
					string.Empty,
					new EventHandler( OnSetForwardingErrorAcknowledged )
					);
			}
		}

		private void ReportClearForwardError()
		{
			if( App.ServiceRegistry.IsRegistered( typeof(ActionListService).FullName ) )
			{
				ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup( typeof(ActionListService).FullName );
				// No acknowledgement handler is passed here, so a failed clear only shows the
				// message.
				actionListService.ExecuteAction(
					"ShowMessage", 
					this, 
					"errorlowercase",
					"erroruppercase",
					"unabletoclearforward"
					);
			}
		}

		private void OnSetForwardingErrorAcknowledged( object sender, EventArgs e )
		{
			if( App.ServiceRegistry.IsRegistered( typeof(ActionListService).FullName ) )
			{
				ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup( typeof(ActionListService).FullName );
				actionListService.ExecuteAction( "ShowCallForwardProfilesPropertySheet", this );
			}
		}

		private void OnDeviceSetForwardingError( object sender, SetForwardingErrorEventArgs args )
		{
			switch( args.SetForwardingErrorCode )
			{
				// Unknown is reported as a failed clear rather than a failed set. Codes not listed
				// fall to default and show nothing.
				case SetForwardingErrorCode.Unknown:
				{
					ReportClearForwardError();
					break;
				}
				case SetForwardingErrorCode.ConditionalForwardingFailed:
				{
					ReportConditionalSetforwardError();
					break;
				}
				case SetForwardingErrorCode.UnconditionalForwardingFailed:
				{
					ReportUnconditionalSetforwardError();
					break;
				}
				default:
				{
					break;
				}
			}
		}

		#endregion

	}
}
