using System.Collections;
using System.Reflection;

namespace SyriFen.PIM.OutlookEx.Helpers
{
    partial class SelectionEnumerator
    {
        /// <summary>
        /// Steps through the items selected in the active explorer; Current is the EntryID of
        /// each, read from the item whatever its type.
        /// </summary>
        public bool MoveNext()
        {
            if (State == EnumeratorState.Reset)
                Init();

            ID = null;
            if (State == EnumeratorState.Done)
                return false;

            if (Items == null)
                Items = Selection.GetEnumerator();

            while (Items.MoveNext())
            {
                object item = Items.Current;
                try
                {
                    ID = item.GetType().InvokeMember("EntryID", BindingFlags.GetProperty, null, item, null) as string;
                }
                finally
                {
                    OutlookTools.Free(item);
                }
                if (ID != null)
                    return true;
            }

            State = EnumeratorState.Done;
            return false;
        }
    }
}
