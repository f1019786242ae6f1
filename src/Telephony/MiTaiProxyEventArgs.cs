/*
 * Carries a PBX-connection cause and an inner MiTaiEvent2 to event handlers; both are set once in
 * the constructor and are read-only afterwards.
 */
using System;
using SyriFen.Research.MiTaiClassLib;
namespace SyriFen.Telephony
{
    public class MiTaiProxyEventArgs : System.EventArgs
    {
        private MiTaiEvent2 miTaiEvent2;
        public enum EventCause {LostPBXConnection, ReEstablishedPBXConnection, General};
        /// <summary>
        /// The General initializer is always overwritten, since the constructor, the only one
        /// declared, assigns the field.
        /// </summary>
        private EventCause eventCause = EventCause.General;

        public EventCause Cause { get{return eventCause;} }
        public MiTaiEvent2 InnerMiTaiEvent {get{return miTaiEvent2;}}

        public MiTaiProxyEventArgs (EventCause eventCause, MiTaiEvent2 miTaiEvent2)
        {
            this.eventCause = eventCause;
            this.miTaiEvent2 = miTaiEvent2;
        }
    }
}
