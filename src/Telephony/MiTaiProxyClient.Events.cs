using System;
using SyriFen.Telephony.MiTai;
using SyriFen.DistributedEventService;
using SyriFen.Research.MiTaiClassLib;

namespace SyriFen.Telephony
{
	public partial class MiTaiProxyClient
	{
		/// <summary>
		/// Turns the events the server pushes into this client's events: a logout notice goes to
		/// MiTaiLogoutReceived; the switch link going down or coming back, and every line event,
		/// go to MiTaiProxyEventRecieved. A line event carries the client's own line monitor, which
		/// replaces the switch's monitor so the switch can route it to its line.
		/// </summary>
		private void eventClient_DistributedEventRecieved( object sender, DistributedEventArgs e )
		{
			IDistributedEvent dEvent = e.Event;
			if( dEvent == null ) {
				return;
			}
			if( dEvent is MiTaiLogoutEvent ) {
				OnMiTaiLogoutReceived( e );
				return;
			}
			MiTaiEvent2 mte2 = dEvent.Data as MiTaiEvent2;
			if( mte2 != null ) {
				MiTaiProxyEventLite lite = dEvent as MiTaiProxyEventLite;
				if( lite != null ) {
					mte2.MonitorHandle = (uint)lite.LineMonitor;
				}
				OnMiTaiProxyEventRecieved( new MiTaiProxyEventArgs( MiTaiProxyEventArgs.EventCause.General, mte2 ) );
			}
			else if( dEvent.Name != null && dEvent.Name.StartsWith( Globals.Events.GetPbxDisconnectedEventName( null ) ) ) {
				OnMiTaiProxyEventRecieved( new MiTaiProxyEventArgs( MiTaiProxyEventArgs.EventCause.LostPBXConnection, null ) );
			}
			else if( dEvent.Name != null && dEvent.Name.StartsWith( Globals.Events.GetPbxConnectedEventName( null ) ) ) {
				OnMiTaiProxyEventRecieved( new MiTaiProxyEventArgs( MiTaiProxyEventArgs.EventCause.ReEstablishedPBXConnection, null ) );
			}
		}
	}
}
