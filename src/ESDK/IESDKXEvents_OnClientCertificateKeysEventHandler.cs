namespace ESDK
{
	using System.Runtime.InteropServices;
	
	
	[ComVisible(false)]
	public delegate void IESDKXEvents_OnClientCertificateKeysEventHandler(ref bool CreateKeys, ref string PublicKey, ref string PrivateKey);
}
