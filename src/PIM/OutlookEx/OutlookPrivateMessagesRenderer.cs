/*
 * Reads the "RenPrivateMessages" stream from drag data and wraps it in a CollectionStream. The
 * result is accepted only if that stream resolves to a folder.
 */
namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.InteropServices;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.IO;

	public class OutlookPrivateMessagesRenderer : OutlookDataObjectRenderer
	{
		internal override object GetObject(PIMSource source, IDataObject dobj)
		{
			try
			{
				Stream strm = OleTools.GetStreamData(dobj, "RenPrivateMessages");
				// Data without this stream yields null rather than an error.
				if (strm == null) return null;
				CollectionStream stream = new CollectionStream(source, strm);
				// A CollectionStream whose Folder cannot be resolved is discarded with a warning,
				// so callers see null.
				if (stream.Folder == null) { Tools.Warn("Drag data does not contain a valid folder. Folder is probably from another profile."); return null; }
				return stream;
			}
			catch (COMException x) { Tools.Log(x); }
			catch (IOException x) { Tools.Log(x); }
			return null;
		}

		internal override bool HasObject(IDataObject dobj)
		{
			if (dobj == null) throw new System.ArgumentNullException("dobj");

			try
			{
				ObjectDescriptor od = OleTools.GetObjectDescriptor(dobj);
				// Only an exact type name of "Outlook" matches. COM failures while reading the
				// descriptor are logged and give false.
				return od.TypeName == "Outlook";
			}
			catch (COMException x) { Tools.Log(x); }
			return false;
		}
	}
}
