/*
 * Declares a callback delegate type that takes a name and a number.
 */
namespace TelephonyProxy
{
	public delegate void TelephonyHandler(string name, string number);
}
