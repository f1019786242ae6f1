/*
 * Declares a parameterless callback delegate type for disconnect notifications.
 */
namespace TelephonyProxy
{
	public delegate void DisconnectHandler();
}
