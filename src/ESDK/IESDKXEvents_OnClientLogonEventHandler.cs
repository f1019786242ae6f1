namespace ESDK
{
	using System.Runtime.InteropServices;
	
	
	[ComVisible(false)]
	public delegate void IESDKXEvents_OnClientLogonEventHandler(ref string Account, ref string Password, ref bool Abort);
}
