namespace SyriFen.Library
{
	public partial class WavFile
	{
		/// <summary>
		/// Values of the audioFormat field of the format header.
		/// </summary>
		public enum AudioFormat
		{
			WAVE_FORMAT_PCM = 1
		}
	}
}
