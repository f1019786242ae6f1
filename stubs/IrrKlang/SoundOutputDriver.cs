// Stand-in for IrrKlang.SoundOutputDriver (the irrKlang sound library): the driver an engine uses.
namespace IrrKlang
{
	public enum SoundOutputDriver
	{
		AutoDetect = 0,
		DirectSound8 = 1,
		DirectSound = 2,
		WinMM = 3,
		Alsa = 4,
		CoreAudio = 5,
		NullDriver = 6
	}
}
