/*
 * The base for renderers that detect and extract PIM objects from drag-and-drop data. Its internal
 * constructor limits subclasses to this assembly.
 */
namespace SyriFen.PIM.OutlookEx
{
	using System.Windows.Forms;

	public abstract class OutlookDataObjectRenderer
	{
		internal abstract object GetObject(PIMSource source, IDataObject dobj);
		internal abstract bool HasObject(IDataObject dobj);

		internal OutlookDataObjectRenderer()
		{
		}
	}
}
