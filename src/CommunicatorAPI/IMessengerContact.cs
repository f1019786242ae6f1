/*
 * Declares the COM view of one contact: read-only name, status, sign-in and service properties, a
 * settable Blocked flag, a phone-number indexer and a VARIANT-valued property pair keyed by
 * MCONTACTPROPERTY. Each access is a call into the native contact, and the interface caches
 * nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CommunicatorAPI
{
	[ComImport]
	[TypeLibType((short)4160)]
	[Guid("E7479A0F-BB19-44A5-968F-6F41D93EE0BC")]
	public interface IMessengerContact
	{
		[DispId(1536)]
		string FriendlyName
		{
			[DispId(1536)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Status crosses as the integer value of MISTATUS; ComAliasName only records the
		/// type-library alias.
		/// </summary>
		[DispId(1537)]
		[ComAliasName("CommunicatorAPI.MISTATUS")]
		MISTATUS Status
		{
			[DispId(1537)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: ComAliasName("CommunicatorAPI.MISTATUS")]
			get;
		}

		[DispId(1538)]
		string SigninName
		{
			[DispId(1538)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(1539)]
		string ServiceName
		{
			[DispId(1539)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(1540)]
		bool Blocked
		{
			[DispId(1540)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1540)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(1543)]
		bool CanPage
		{
			[DispId(1543)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// IndexerName compiles this indexer as a property named PhoneNumber, matching the COM
		/// name, while C# callers still write contact[phoneType].
		/// </summary>
		[DispId(1544)]
		[IndexerName("PhoneNumber")]
		string this[[In][ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType]
		{
			[DispId(1544)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(1541)]
		bool IsSelf
		{
			[DispId(1541)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// get_Property and set_Property share DispId 1542 as the get and put halves of one
		/// parameterized property; values are VARIANTs, so callers must cast what they read.
		/// </summary>
		[DispId(1542)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_Property([In][ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1542)]
		[SpecialName]
		void set_Property([In][ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [In][MarshalAs(UnmanagedType.Struct)] object pvPropVal);

		[DispId(1545)]
		string ServiceId
		{
			[DispId(1545)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
