/*
 * Handles drag data that carries the "RenPrivateMessages" format by returning an ObjectCollection
 * over the current selection. It does this only after checking that a shared MAPI session is on
 * the same profile as the source.
 */
namespace SyriFen.PIM.OutlookEx
{
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using MAPISharp;

	public class OutlookAutomationRenderer : OutlookDataObjectRenderer
	{
		internal override object GetObject(PIMSource source, IDataObject dobj)
		{
			IMAPISession session = null;

			try
			{
				// The session is used only for the profile check, and the finally block disposes
				// it even on success. The returned collection does not hold it.
				session = source.OpenSharedSession();
				source.RequireSameProfile(session);
				return new ObjectCollection(source);
			}
			catch (COMException x) { Tools.Log(x); }
			catch (MAPIException x) { Tools.Log(x); }
			finally
			{
				Tools.Dispose(session);
			}
			return null;
		}

		internal override bool HasObject(IDataObject dobj)
		{
			// The data is recognised by this clipboard format name alone.
			return dobj.GetDataPresent("RenPrivateMessages");
		}
	}
}
