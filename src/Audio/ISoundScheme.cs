/*
 * Takes a sound request by key and wave file; the bool result reports the outcome.
 */
namespace SyriFen.Audio
{
	public interface ISoundScheme
	{
		bool HandlePlaySound(string appKey, string soundKey, string wavFile);
	}
 }
