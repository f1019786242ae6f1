/*
 * Extends the contact interface with three calls that return presence data as structs. A
 * COM-imported interface gets no vtable slots from its base, so every IMessengerContact member is
 * declared again here, in the same order and with the same DispIds, before the new methods. That
 * keeps each slot lined up with the native vtable.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CommunicatorAPI
{
	[ComImport]
	[Guid("34D5705D-9C62-4B9D-8DCB-6C9DA8C238B4")]
	[TypeLibType((short)4160)]
	public interface IMessengerContactAdvanced : IMessengerContact
	{
		/// <summary>
		/// This must stay identical to the base declaration and in the same position, because
		/// dropping or moving any redeclared member shifts the new methods into the wrong slots.
		/// </summary>
		[DispId(1536)]
		string FriendlyName
		{
			[DispId(1536)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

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

		[SpecialName]
		[DispId(1542)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_Property([In][ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);

		[SpecialName]
		[DispId(1542)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_Property([In][ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [In][MarshalAs(UnmanagedType.Struct)] object pvPropVal);

		[DispId(1545)]
		string ServiceId
		{
			[DispId(1545)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// The new members start after the redeclared base members, at DispIds 1568 to 1570, and
		/// the struct is returned by value through interop, so its managed layout must match the
		/// native one.
		/// </summary>
		[DispId(1568)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		PresenceStatusAndAvailabilityStruct GetPresenceStatusAndAvailability();

		/// <summary>
		/// GetPresenceNote and GetToolTip both return MessageStruct, so one layout serves both
		/// calls.
		/// </summary>
		[DispId(1569)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		MessageStruct GetPresenceNote();

		[DispId(1570)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		MessageStruct GetToolTip();
	}
}
