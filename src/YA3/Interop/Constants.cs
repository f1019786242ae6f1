namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// Windows message, key and dispatch ID values used by the browser host.
	/// </summary>
	public sealed class Constants
	{
		public const int DISPID_AMBIENT_DLCONTROL = -5512;

		public const int WM_KEYDOWN = 0x0100;

		public const int VK_TAB = 0x09;
		public const int VK_CONTROL = 0x11;
		public const int VK_F1 = 0x70;

		private Constants()
		{
		}
	}
}
