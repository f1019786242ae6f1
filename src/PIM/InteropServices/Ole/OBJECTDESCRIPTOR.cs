using System;
using System.Runtime.InteropServices;

namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Encapsulates the CFSTR_OBJECTDESCRIPTOR format.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct OBJECTDESCRIPTOR
	{
		/// <summary>
		/// Size in bytes of the structure.
		/// </summary>
		public int Size;
		/// <summary>
		/// Class ID of the object being transferred.
		/// </summary>
		public Guid ClassID;
		/// <summary>
		/// Display aspect of the object being transferred.
		/// </summary>
		public AspectType AspectType;
		/// <summary>
		/// Width in pixels of the source data object.
		/// </summary>
		public int CX;
		/// <summary>
		/// Height in pixels of the source data object.
		/// </summary>
		public int CY;
		/// <summary>
		/// Horizontal offset in pixels from the mouse pointer to the upper
		/// left corner of the source data object we are manipulating.
		/// </summary>
		public int X;
		/// <summary>
		/// Vertical offset in pixels from the mouse pointer to the upper
		/// left corner of the source data object we are manipulation.
		/// </summary>
		public int Y;
		/// <summary>
		/// Offset from the beginning of the structure to the null-terminated
		/// string containing the user type name of the object's class, such
		/// as "Microsoft Excel Worksheet" (not the programmatic name, such
		/// as "Excel.Sheet.8") or 0 if no user type name is provided.
		/// </summary>
		public int StatusNameOffset;
		/// <summary>
		/// Offset from the beginning of the structure to the null-terminated
		/// string containing a user-presentable string that concisely describes
		/// the type of object or 0.
		/// </summary>
		public int TypeNameOffset;
		/// <summary>
		/// Offset from the beginning of the structure to the null-terminated
		/// string containing the user-presentable description of the particular
		/// object instance, or 0 for linked or embedded objects.
		/// </summary>
		public int ObjectNameOffset;
	}
}
