namespace SyriFen.YA3
{
	/// <summary>
	/// Window message numbers that forms compare against in ProcessCmdKey.
	/// </summary>
	public sealed class UI
	{
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_SYSKEYDOWN = 0x0104;

		private UI()
		{
		}
	}
}
