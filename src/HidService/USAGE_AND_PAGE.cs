#region Using Directives

using System.Runtime.InteropServices;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// USAGE_AND_PAGE from hidpi.h: one usage that is down, with its usage page.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct USAGE_AND_PAGE
	{
		public ushort Usage;
		public ushort UsagePage;
	}
}
