/*
 * Turns each string in a selection into an object by building an "outlook" PIM ID and resolving it
 * through the PIMSource.
 */
namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.BaseClasses;
	using System.Collections;

	class ObjectEnumerator : IEnumerator
	{
		readonly PIMSource Source;
		readonly IEnumerator Selection;

		public ObjectEnumerator(PIMSource source, IEnumerator sel)
		{
			Source = source;
			Selection = sel;
		}

		public void Reset()
		{
			Selection.Reset();
		}

		public object Current
		{
			get
			{
				// The ID is built and resolved again on every read of Current, so repeated reads
				// call GetObject each time. Each selection entry must be a string.
				string id = PIMID.BuildID("outlook", "Unknown/" + (string)Selection.Current);
				return Source.GetObject(id);
			}
		}

		public bool MoveNext()
		{
			return Selection.MoveNext();
		}
	}
}
