using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// A point in screen coordinates, passed by reference (windef.h).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class POINT
	{
		public int x;
		public int y;
	}
}
