/*
 * Exposes the selection of Outlook's active explorer as an enumerator that attaches to Outlook
 * only when needed: the constructor and Reset leave it detached, and Count calls Init to connect
 * and read the selection size.
 */
using System.Web;
using System.Collections;
using System.Collections.Generic;
using SyriFen;

namespace SyriFen.PIM.OutlookEx.Helpers
{
    partial class SelectionEnumerator : IEnumerator
    {
        /// <summary>
        /// Reset means no Outlook objects are held, and Init moves to Ready.
        /// </summary>
        enum EnumeratorState
        {
            Reset = 0,
            Ready,
            Done
        }

        private EnumeratorState State;
        private Microsoft.Office.Interop.Outlook.Application Application;
        private Microsoft.Office.Interop.Outlook.Explorer Explorer;
        private Microsoft.Office.Interop.Outlook.Selection Selection;
        private IEnumerator Items;
        private string ID;
        private int Max;

        private void Init()
        {
            State = EnumeratorState.Ready;
            Application = new Microsoft.Office.Interop.Outlook.ApplicationClass();
            Explorer = Application.ActiveExplorer();
            Selection = Explorer.Selection;

            Items = null;
            ID = null;

            // Max keeps the count read here until the next Reset.
            Max = Selection.Count;
        }

        public SelectionEnumerator()
        {
            Reset();
        }

        public int Count
        {
            get
            {
                // Only the Reset state triggers Init, so repeated reads reuse the same Outlook
                // objects.
                if (State == EnumeratorState.Reset)
                    Init();

                return Max;
            }
        }

        public void Reset()
        {
            State = EnumeratorState.Reset;
            // On a fresh instance these fields are still null when passed to OutlookTools.Free.
            OutlookTools.Free(Application);
            OutlookTools.Free(Explorer);
            OutlookTools.Free(Selection);
            Application = null;
            Explorer = null;
            Selection = null;
            Items = null;
            ID = null;
            Max = 0;
        }

        #region Implementation of IEnumerator
        public object Current
        {
            get
            {
                // ID is null right after Init or Reset.
                return ID;
            }
        }
        #endregion
    }
}
