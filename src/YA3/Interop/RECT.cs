using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// A rectangle, passed by reference (windef.h).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
