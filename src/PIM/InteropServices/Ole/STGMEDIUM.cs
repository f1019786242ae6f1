using System;
using System.Runtime.InteropServices;

namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Encapsulates OLE object storage information.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct STGMEDIUM
	{
		/// <summary>
		/// The type of storage medium used to store the data transfer.
		/// </summary>
		public MediumType MediumType;
		/// <summary>
		/// A handle or pointer whose meaning depends on MediumType.
		/// </summary>
		public IntPtr Data;
		/// <summary>
		/// Interface used when releasing the medium; it may be zero.
		/// </summary>
		public IntPtr UnknownForRelease;
	}
}
