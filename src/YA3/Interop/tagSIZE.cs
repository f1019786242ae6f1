using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// A width and height (windef.h).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class tagSIZE
	{
		public int cx;
		public int cy;
	}
}
