/*
 * Declares a COM interface that managed code casts a messenger object to, so that each call is
 * forwarded by the runtime's COM interop to the native implementation instead of running managed
 * code. Contacts and services travel as VARIANT-marshaled objects, results as IDispatch
 * references, names and numbers as BSTRs, and window handles as plain ints. Parameterized
 * properties appear as paired get_ and set_ methods that share one dispatch id. The interface
 * holds no state of its own.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CommunicatorAPI
{
	[ComImport]
	[Guid("D50C3386-0F89-48F8-B204-3604629DEE10")]
	[TypeLibType((short)4160)]
	public partial interface IMessenger3 : IMessenger2
	{
		/// <summary>
		/// Declaration order fixes each member's vtable slot, and DispId fixes the id that
		/// late-bound callers use, so reordering members or changing ids sends calls to the wrong
		/// native method; InternalCall means there is no managed body.
		/// </summary>
		[DispId(1285)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ViewProfile([In][MarshalAs(UnmanagedType.Struct)] object vContact);

		/// <summary>
		/// The contact argument is marshaled as a VARIANT, and the result comes back as an
		/// IDispatch reference typed as object, which callers must cast to the interface they need.
		/// </summary>
		[DispId(1281)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object StartVoice([In][MarshalAs(UnmanagedType.Struct)] object vContact);

		[DispId(1295)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object InviteApp([In][MarshalAs(UnmanagedType.Struct)] object vContact, [In][MarshalAs(UnmanagedType.BStr)] string bstrAppID);

		[DispId(1298)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendMail([In][MarshalAs(UnmanagedType.Struct)] object vContact);

		[DispId(1293)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OpenInbox();

		[DispId(1292)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object SendFile([In][MarshalAs(UnmanagedType.Struct)] object vContact, [In][MarshalAs(UnmanagedType.BStr)] string bstrFileName);

		[DispId(1291)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Signout();

		/// <summary>
		/// hwndParent carries a window handle as a 32-bit int, while the sign-in name and password
		/// cross as BSTRs.
		/// </summary>
		[DispId(1297)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Signin([In] int hwndParent, [In][MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In][MarshalAs(UnmanagedType.BStr)] string bstrPassword);

		[DispId(1286)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object GetContact([In][MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In][MarshalAs(UnmanagedType.BStr)] string bstrServiceId);

		[DispId(1287)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OptionsPages([In] int hwndParent, [In][ComAliasName("CommunicatorAPI.MOPTIONPAGE")] MOPTIONPAGE MOPTIONPAGE);

		[DispId(1288)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddContact([In] int hwndParent, [In][MarshalAs(UnmanagedType.BStr)] string bstrEMail);

		/// <summary>
		/// The three trailing VARIANT parameters are Optional, so callers may omit them; C# then
		/// passes Type.Missing, which COM receives as a missing argument.
		/// </summary>
		[DispId(1289)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void FindContact([In] int hwndParent, [In][MarshalAs(UnmanagedType.BStr)] string bstrFirstName, [In][MarshalAs(UnmanagedType.BStr)] string bstrLastName, [Optional][In][MarshalAs(UnmanagedType.Struct)] object vbstrCity, [Optional][In][MarshalAs(UnmanagedType.Struct)] object vbstrState, [Optional][In][MarshalAs(UnmanagedType.Struct)] object vbstrCountry);

		[DispId(1290)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object InstantMessage([In][MarshalAs(UnmanagedType.Struct)] object vContact);

		/// <summary>
		/// The MPHONE_TYPE value crosses as its underlying integer, next to the number string.
		/// </summary>
		[DispId(1300)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object Phone([In][MarshalAs(UnmanagedType.Struct)] object vContact, [In][ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE ePhoneNumber, [In][MarshalAs(UnmanagedType.BStr)] string bstrNumber);

		[DispId(1301)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void MediaWizard([In] int hwndParent);

		[DispId(1302)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object Page([In][MarshalAs(UnmanagedType.Struct)] object vContact);

		[DispId(1299)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AutoSignin();

		/// <summary>
		/// SpecialName marks this as the getter of a parameterized COM property, which C# cannot
		/// declare directly, so callers invoke the method by name and pass the phone type as the
		/// index.
		/// </summary>
		[SpecialName]
		[DispId(1296)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_MyPhoneNumber([In][ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType);

		/// <summary>
		/// This getter and the setter below share DispId 1306, as the get and put halves of one COM
		/// property do; the invoke kind tells them apart, not the id.
		/// </summary>
		[SpecialName]
		[DispId(1306)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_MyProperty([In][ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);

		[SpecialName]
		[DispId(1306)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_MyProperty([In][ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [In][MarshalAs(UnmanagedType.Struct)] object pvPropVal);

		[DispId(1310)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object StartVideo([In][MarshalAs(UnmanagedType.Struct)] object vContact);

		[DispId(1312)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object CreateGroup([In][MarshalAs(UnmanagedType.BStr)] string bstrName, [In][MarshalAs(UnmanagedType.Struct)] object vService);

		/// <summary>
		/// This uses the same get/put pairing as MyProperty, under DispId 1314 and keyed by
		/// MMESSENGERPROPERTY, and values of any type travel as VARIANTs.
		/// </summary>
		[SpecialName]
		[DispId(1314)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_Property([In][ComAliasName("CommunicatorAPI.MMESSENGERPROPERTY")] MMESSENGERPROPERTY ePropType);

		[SpecialName]
		[DispId(1314)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_Property([In][ComAliasName("CommunicatorAPI.MMESSENGERPROPERTY")] MMESSENGERPROPERTY ePropType, [In][MarshalAs(UnmanagedType.Struct)] object pvPropVal);
	}
}
