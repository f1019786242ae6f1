using System;
using System.Runtime.InteropServices;

namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Encapsulates OLE format information.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct FORMATETC
	{
		/// <summary>
		/// Clipboard format.
		/// </summary>
		public int ClipFormat;
		
		/// <summary>
		/// Device pointer.
		/// </summary>
		public IntPtr TargetDevice;
		
		/// <summary>
		/// OLE aspect type.
		/// </summary>
		public AspectType AspectType;
		
		/// <summary>
		/// Page containing data.
		/// </summary>
		public int Index;
		
		/// <summary>
		/// OLE medium type.
		/// </summary>
		public MediumType MediumType;
	}
}
