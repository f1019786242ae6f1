using System;
using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// Lets the host of the browser control change its menus, keys and look (mshtmhst.h).
	/// </summary>
	[ComImport, Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDocHostUIHandler
	{
		[PreserveSig]
		int ShowContextMenu(int dwID, POINT pt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);

		[PreserveSig]
		int GetHostInfo([In, Out] DOCHOSTUIINFO info);

		[PreserveSig]
		int ShowUI(int dwID, IOleInPlaceActiveObject activeObject, IOleCommandTarget commandTarget, IOleInPlaceFrame frame, IOleInPlaceUIWindow doc);

		[PreserveSig]
		int HideUI();

		[PreserveSig]
		int UpdateUI();

		[PreserveSig]
		int EnableModeless(bool fEnable);

		[PreserveSig]
		int OnDocWindowActivate(bool fActivate);

		[PreserveSig]
		int OnFrameWindowActivate(bool fActivate);

		[PreserveSig]
		int ResizeBorder(RECT rect, IOleInPlaceUIWindow doc, bool fFrameWindow);

		[PreserveSig]
		int TranslateAccelerator(COMMSG msg, ref Guid group, int nCmdID);

		[PreserveSig]
		int GetOptionKeyPath([Out, MarshalAs(UnmanagedType.LPArray)] string[] pbstrKey, int dw);

		[PreserveSig]
		int GetDropTarget(IOleDropTarget pDropTarget, out IOleDropTarget ppDropTarget);

		[PreserveSig]
		int GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch);

		[PreserveSig]
		int TranslateUrl(int dwTranslate, [MarshalAs(UnmanagedType.LPWStr)] string strURLIn, [MarshalAs(UnmanagedType.LPWStr)] out string pstrURLOut);

		[PreserveSig]
		int FilterDataObject([MarshalAs(UnmanagedType.IUnknown)] object pDO, [MarshalAs(UnmanagedType.IUnknown)] out object ppDORet);
	}
}
