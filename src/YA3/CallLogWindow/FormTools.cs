using System.Collections;
using System.Windows.Forms;

namespace SyriFen.YA3.CallLogWindow
{
	/// <summary>
	/// Helpers for the controls of a form.
	/// </summary>
	public sealed class FormTools
	{
		private FormTools()
		{
		}

		/// <summary>
		/// Gives each control in the table (control -> cursor) back the cursor stored for it.
		/// </summary>
		public static void RestoreCursor(Hashtable oldCursors)
		{
			foreach(DictionaryEntry entry in oldCursors)
			{
				((Control)entry.Key).Cursor = (Cursor)entry.Value;
			}
		}
	}
}
