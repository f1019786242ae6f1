namespace SyriFen.Library
{
	/// <summary>
	/// Windows message numbers.
	/// </summary>
	public sealed class Messages
	{
		public const int WM_QUIT = 0x0012;

		private Messages()
		{
		}
	}
}
