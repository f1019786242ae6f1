/*
 * Event payload holding the new speaker on/off state passed by the setter.
 */
namespace SyriFen.ElderixSoftphone {
    public class SpeakerStatusChangedArgs : System.EventArgs {
        public readonly bool SpeakerOn;

        public SpeakerStatusChangedArgs( bool speakerOn ) {
            SpeakerOn = speakerOn;
        }
    }
}
