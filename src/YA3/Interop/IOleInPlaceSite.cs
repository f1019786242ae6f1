using System;
using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// The container side of in-place activation (oleidl.h; the IOleWindow members come first).
	/// </summary>
	[ComImport, Guid("00000119-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleInPlaceSite
	{
		IntPtr GetWindow();

		void ContextSensitiveHelp(int fEnterMode);

		[PreserveSig]
		int CanInPlaceActivate();

		void OnInPlaceActivate();

		void OnUIActivate();

		void GetWindowContext(out IOleInPlaceFrame ppFrame, out IOleInPlaceUIWindow ppDoc, [Out] RECT lprcPosRect, [Out] RECT lprcClipRect, [In, Out] tagOIFI lpFrameInfo);

		[PreserveSig]
		int Scroll(tagSIZE scrollExtent);

		void OnUIDeactivate(int fUndoable);

		void OnInPlaceDeactivate();

		void DiscardUndoState();

		void DeactivateAndUndo();

		[PreserveSig]
		int OnPosRectChange(RECT lprcPosRect);
	}
}
