// Stand-in for the library's sound player (SoundPlayer2Class, see WaveBridge): plays nothing audible;
// it keeps the file it was asked to play until it is stopped.
namespace Stubs.WAVEAndSoftphoneLib
{
	public class SoundPlayer
	{
		public string Playing { get; private set; }

		public void play(string filename, int repeat, int pause)
		{
			this.Playing = filename;
		}

		public void stop()
		{
			this.Playing = null;
		}
	}
}
