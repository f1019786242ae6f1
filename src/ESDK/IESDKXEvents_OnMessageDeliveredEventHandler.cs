namespace ESDK
{
	using System.Runtime.InteropServices;
	
	
	[ComVisible(false)]
	public delegate void IESDKXEvents_OnMessageDeliveredEventHandler(string MID, string UID, string Identity, int Delivered, double Received);
}
