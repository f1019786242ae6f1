namespace ESDK
{
	using System.Runtime.InteropServices;
	
	
	/// <summary>
	/// The coclass interface: "new ESDKX()" creates an ESDKXClass. It shares the id of IESDKX.
	/// </summary>
	[CoClass(typeof(ESDKXClass))]
	[Guid("5D5C5C38-9B1E-4B0E-9A52-3B8E3A4F6C11")]
	[ComImport()]
	public interface ESDKX : IESDKX, IESDKXEvents_Event
	{
	}
}
