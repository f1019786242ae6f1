/*
 * Declares the COM contact collection, which callers can count, index, remove from and enumerate
 * with foreach.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CommunicatorAPI
{
	[DefaultMember("Item")]
	[ComImport]
	[TypeLibType((short)4160)]
	[Guid("E7479A0D-BB19-44A5-968F-6F41D93EE0BC")]
	public interface IMessengerContacts : IEnumerable
	{
		[DispId(1792)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1792)]
			get;
		}

		/// <summary>
		/// DispId 0 is the COM default member, matching DefaultMember("Item"), and each element
		/// comes back as an IDispatch reference typed as object.
		/// </summary>
		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object Item([In] int Index);

		[DispId(1793)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Remove([In][MarshalAs(UnmanagedType.IDispatch)] object pMContact);

		/// <summary>
		/// DispId -4 is the COM new-enum id; the custom marshaler turns the native enumerator into
		/// an IEnumerator, and new hides IEnumerable.GetEnumerator.
		/// </summary>
		[TypeLibFunc((short)1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
}
