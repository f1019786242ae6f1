using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// Receives data, view and save notices from an embedded object (objidl.h).
	/// </summary>
	[ComImport, Guid("0000010F-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAdviseSink
	{
		void OnDataChange([In] object pFormatetc, [In] object pStgmed);

		void OnViewChange([In, MarshalAs(UnmanagedType.U4)] int dwAspect, [In, MarshalAs(UnmanagedType.I4)] int lindex);

		void OnRename([In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IMoniker pmk);

		void OnSave();

		void OnClose();
	}
}
