/*
 * Event payload holding the boolean passed when the microphone state changes.
 */
namespace SyriFen.ElderixSoftphone {
    public class MicStatusChangedArgs : System.EventArgs {
        public readonly bool MicOn;

        public MicStatusChangedArgs( bool micOn ) {
            MicOn = micOn;
        }
    }
}
