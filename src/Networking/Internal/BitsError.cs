/*
 * Result codes from the Background Intelligent Transfer Service, named so that interop return
 * values can be compared by name. The underlying type is uint because failure codes have the top
 * bit set and exceed the int range. An int result from a PreserveSig call therefore needs an
 * unchecked cast to uint before it is converted to this enum.
 */
namespace SyriFen.Networking.Internal
{
	/// <summary>
	/// The error code used by COM methods that return errors.
	/// Taken from C:\Program Files\Microsoft Platform SDK\Include\BitsMsg.h 
	/// on 11/25/03.
	/// </summary>
	internal enum BitsError : uint
	{	
		/// <summary>
		/// Zero means success with nothing more to report.
		/// </summary>
		S_OK                                = 0x00000000,
		/// <summary>
		/// Also a success code; a test on the high bit treats it as success, but an equality test
		/// against S_OK does not.
		/// </summary>
		S_FALSE                             = 0x00000001,
		E_INVALIDARG                        = 0x80000003,
		/// <summary>
		/// Facility 7 marks a Win32 error, and the low word 5 is the Win32 access-denied code.
		/// </summary>
		E_ACCESSDENIED                      = 0x80070005,
		/// <summary>
		/// From here the codes use facility 0x20, the BITS facility, with the high bit set for
		/// failure.
		/// </summary>
		BG_E_NOT_FOUND                      = 0x80200001,
		BG_E_INVALID_STATE                  = 0x80200002,
		BG_E_EMPTY                          = 0x80200003,
		BG_E_FILE_NOT_AVAILABLE             = 0x80200004,
		BG_E_PROTOCOL_NOT_AVAILABLE         = 0x80200005,
		/// <summary>
		/// Same facility but with the high bit clear, so this is a success code even though it sits
		/// among the errors.
		/// </summary>
		BG_S_ERROR_CONTEXT_NONE             = 0x00200006,
		BG_E_ERROR_CONTEXT_UNKNOWN          = 0x80200007,
		BG_E_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER    = 0x80200008,
		BG_E_ERROR_CONTEXT_LOCAL_FILE       = 0x80200009,
		BG_E_ERROR_CONTEXT_REMOTE_FILE      = 0x8020000A,
		BG_E_ERROR_CONTEXT_GENERAL_TRANSPORT    = 0x8020000B,
		BG_E_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION    = 0x8020000C,
		BG_E_DESTINATION_LOCKED             = 0x8020000D,
		BG_E_VOLUME_CHANGED                 = 0x8020000E,
		BG_E_ERROR_INFORMATION_UNAVAILABLE  = 0x8020000F,
		BG_E_NETWORK_DISCONNECTED           = 0x80200010,
		BG_E_MISSING_FILE_SIZE              = 0x80200011,
		BG_E_INSUFFICIENT_HTTP_SUPPORT      = 0x80200012,
		BG_E_INSUFFICIENT_RANGE_SUPPORT     = 0x80200013,
		BG_E_REMOTE_NOT_SUPPORTED           = 0x80200014,
		BG_E_NEW_OWNER_DIFF_MAPPING         = 0x80200015,
		BG_E_NEW_OWNER_NO_FILE_ACCESS       = 0x80200016,
		/// <summary>
		/// Another success code; a partial result still passes a high-bit success test.
		/// </summary>
		BG_S_PARTIAL_COMPLETE               = 0x00200017,
		BG_E_PROXY_LIST_TOO_LARGE           = 0x80200018,
		BG_E_PROXY_BYPASS_LIST_TOO_LARGE    = 0x80200019,
		BG_S_UNABLE_TO_DELETE_FILES         = 0x0020001A,
		BG_E_INVALID_SERVER_RESPONSE        = 0x8020001B,
		BG_E_TOO_MANY_FILES                 = 0x8020001C,
		BG_E_LOCAL_FILE_CHANGED             = 0x8020001D,
		BG_E_ERROR_CONTEXT_REMOTE_APPLICATION   = 0x8020001E,
		BG_E_SESSION_NOT_FOUND              = 0x8020001F,
		BG_E_TOO_LARGE                      = 0x80200020,
		BG_E_STRING_TOO_LONG                = 0x80200021,
		BG_E_CLIENT_SERVER_PROTOCOL_MISMATCH = 0x80200022,
		BG_E_SERVER_EXECUTE_ENABLE          = 0x80200023,
		BG_E_NO_PROGRESS                    = 0x80200024,
		BG_E_USERNAME_TOO_LARGE             = 0x80200025,
		BG_E_PASSWORD_TOO_LARGE             = 0x80200026,
		BG_E_INVALID_AUTH_TARGET            = 0x80200027,
		BG_E_INVALID_AUTH_SCHEME            = 0x80200028,
		/// <summary>
		/// From here the facility is 0x19, and the low word holds the HTTP status; for example
		/// 0x80190064 has low word 0x64, which is 100.
		/// </summary>
		BG_E_HTTP_ERROR_100                 = 0x80190064, // _HTTP_ERROR_FIRST + 100
		BG_E_HTTP_ERROR_101                 = 0x80190065,
		/// <summary>
		/// Even 2xx statuses map to failure codes here, because the high bit is still set.
		/// </summary>
		BG_E_HTTP_ERROR_200                 = 0x801900C8,
		BG_E_HTTP_ERROR_201                 = 0x801900C9,
		BG_E_HTTP_ERROR_202                 = 0x801900CA,
		BG_E_HTTP_ERROR_203                 = 0x801900CB,
		BG_E_HTTP_ERROR_204                 = 0x801900CC,
		BG_E_HTTP_ERROR_205                 = 0x801900CD,
		BG_E_HTTP_ERROR_206                 = 0x801900CE,
		BG_E_HTTP_ERROR_300                 = 0x8019012C,
		BG_E_HTTP_ERROR_301                 = 0x8019012D,
		BG_E_HTTP_ERROR_302                 = 0x8019012E,
		BG_E_HTTP_ERROR_303                 = 0x8019012F,
		BG_E_HTTP_ERROR_304                 = 0x80190130,
		BG_E_HTTP_ERROR_305                 = 0x80190131,
		/// <summary>
		/// There is no entry for status 306, so the low words jump from 0x131 to 0x133.
		/// </summary>
		BG_E_HTTP_ERROR_307                 = 0x80190133,
		BG_E_HTTP_ERROR_400                 = 0x80190190,
		BG_E_HTTP_ERROR_401                 = 0x80190191,
		BG_E_HTTP_ERROR_402                 = 0x80190192,
		BG_E_HTTP_ERROR_403                 = 0x80190193,
		/// <summary>
		/// The low word 0x194 is 404.
		/// </summary>
		BG_E_HTTP_ERROR_404                 = 0x80190194,
		BG_E_HTTP_ERROR_405                 = 0x80190195,
		BG_E_HTTP_ERROR_406                 = 0x80190196,
		BG_E_HTTP_ERROR_407                 = 0x80190197,
		BG_E_HTTP_ERROR_408                 = 0x80190198,
		BG_E_HTTP_ERROR_409                 = 0x80190199,
		BG_E_HTTP_ERROR_410                 = 0x8019019A,
		BG_E_HTTP_ERROR_411                 = 0x8019019B,
		BG_E_HTTP_ERROR_412                 = 0x8019019C,
		BG_E_HTTP_ERROR_413                 = 0x8019019D,
		BG_E_HTTP_ERROR_414                 = 0x8019019E,
		BG_E_HTTP_ERROR_415                 = 0x8019019F,
		BG_E_HTTP_ERROR_416                 = 0x801901A0,
		BG_E_HTTP_ERROR_417                 = 0x801901A1,
		BG_E_HTTP_ERROR_449                 = 0x801901C1, // _for the Microsoft Internet Security and Acceleration (MISA) proxy server when the proxy server already is configured to retry the request.
		/// <summary>
		/// Server errors start here; 0x1F4 is 500.
		/// </summary>
		BG_E_HTTP_ERROR_500                 = 0x801901F4,
		BG_E_HTTP_ERROR_501                 = 0x801901F5,
		BG_E_HTTP_ERROR_502                 = 0x801901F6,
		BG_E_HTTP_ERROR_503                 = 0x801901F7,
		BG_E_HTTP_ERROR_504                 = 0x801901F8,
		/// <summary>
		/// The last entry, where the low word 0x1F9 is status 505.
		/// </summary>
		BG_E_HTTP_ERROR_505                 = 0x801901F9
	}
}
