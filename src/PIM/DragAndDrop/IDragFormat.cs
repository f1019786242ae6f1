using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	/// <summary>
	/// Encapsulates an OLE native drag format.
	/// </summary>
	public interface IDragFormat
	{
		/// <summary>
		/// Retrieves the data associated with the native format.
		/// </summary>
		/// <returns>A list containing the retrieved data.</returns>
		IList GetData();
	}
}
