/*
 * Event payload carrying the speaker volume value that was just set.
 */
namespace SyriFen.ElderixSoftphone {
    public class VolumeChangedArgs : System.EventArgs {
		public readonly int Value;

		public VolumeChangedArgs( int value ) {
			Value = value;
		}
    }
}
