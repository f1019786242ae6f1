using System;
using System.Runtime.InteropServices;

namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// MiTAI strings are char arrays. In .Net, these are marshalled as Unicode
	/// (16 bit chars). We need the marshalling to 8 bit chars, so we use the
	/// snazzy 'NetString' object.  The ToAnsiString() member gets the char *
	/// suitable for use in the MiTAI DLL function calls.
	/// </summary>
	/// 
	public class NetString
	{
		/// <summary>
		/// Create a NetString from a managed string
		/// </summary>
		///
		/// <param name="managedString">managed string</param>
		///
		unsafe public NetString(string managedString)
		{
			// make the managed string available any time we want
			m_managedString = managedString;

			// allocate unmanaged ANSI memory pointer
			m_hglobalPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(managedString);
			
			// convert from IntPtr to *char
			m_ansiString = (sbyte *)m_hglobalPtr.ToPointer();
		}

		/// <summary>
		/// Create a NetString from a char*
		/// </summary>
		///
		/// <param name="ansiString">ansi string</param>
		///
		unsafe public NetString(sbyte *ansiString)
		{
			// convert from *sbyte to IntPtr
			IntPtr p = new IntPtr((void*)ansiString);
			
			// marshal native memory IntPtr to managed sring
			m_managedString = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);
			
			// we didn't allocate, so this is null!
			m_hglobalPtr = IntPtr.Zero;
			
			// we can now convert back
			m_ansiString = ansiString;
		}

		/// <summary>
		/// The magical conversion back to a char *
		/// </summary>
		///
		/// <returns>ANSI version of string</returns>
		///
		unsafe public sbyte * ToAnsiString()
		{
			// For the managed-string constructor this points into HGlobal memory owned by this
			// object. For the pointer constructor it is the caller's buffer, which must outlive
			// this object.
			return (m_ansiString);
		}

		/// <summary>
		/// The magical conversion back to a System.String
		/// </summary>
		///
		/// <returns>.Net managed version of string</returns>
		///
		public string ToManagedString()
		{
			// A null managed string, either passed in or read from a null pointer, comes back as
			// an empty string so callers never get null.
			if (m_managedString == null)
				m_managedString = "";

			return(m_managedString);
		}

		/// <summary>
		/// suppress finalization of this object
		/// </summary>
		///
		public void Dispose()
		{
			// This only suppresses finalization. It does not free the HGlobal block from
			// StringToHGlobalAnsi, and the pointer returned by ToAnsiString stays in use.
			System.GC.SuppressFinalize(this);
		}

		private string m_managedString;
		/// <summary>
		/// Zero when the native string was supplied by the caller; non-zero only when this object
		/// allocated it.
		/// </summary>
		private IntPtr m_hglobalPtr;
		/// <summary>
		/// One byte per character in the system ANSI code page, null-terminated. Characters outside
		/// that code page are lost in the conversion.
		/// </summary>
		unsafe private sbyte * m_ansiString;

	}
}
