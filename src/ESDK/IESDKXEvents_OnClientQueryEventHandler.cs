namespace ESDK
{
	using System.Runtime.InteropServices;
	
	
	[ComVisible(false)]
	public delegate void IESDKXEvents_OnClientQueryEventHandler(int Count);
}
