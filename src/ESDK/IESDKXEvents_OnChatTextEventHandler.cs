namespace ESDK
{
	using System.Runtime.InteropServices;
	
	
	[ComVisible(false)]
	public delegate void IESDKXEvents_OnChatTextEventHandler(string HID, string UID, string Identity, string Text, double Logged);
}
