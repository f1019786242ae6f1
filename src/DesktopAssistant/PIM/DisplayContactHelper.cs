/*
 * Displays a PIM item on a background thread, with at most one display thread per source at a
 * time. Display parses the source out of the ID, then finds or creates that source's helper under
 * a lock on the shared table.
 */
using System;
using System.Collections;
using System.Threading;
using SyriFen.Application;
using SyriFen.PIM;

namespace SyriFen.DesktopAssistant.PIM
{
	public class DisplayContactHelper
	{
        private static Hashtable helpers = new Hashtable();
		private string id;
		private Thread thread;

        private DisplayContactHelper()
        {
        }


        private bool TryToDisplay(string id)
        {
            // While this source's previous display thread still runs, nothing new starts. A
            // different ID reports the application as not responding, and a repeat of the same ID
            // returns false silently.
            if (thread != null && thread.IsAlive)
			{
				if (this.id != id)
					ErrorHandling.ShowErrorForErrorCode(ErrorCode.ApplicationNotResponding, id);
            }
            else
            {
                this.id = id;
                using (PIMView view = new PIMView())
                {
                    IItem item = view.GetObject(id) as IItem;
                    if (item != null && item.CanDisplay)
                    {
                        thread = new Thread(new ThreadStart(DoDisplay));
                        thread.IsBackground = true;
                        thread.Start();
                        return true;
                    }
                }
            }

            return false;
        }


        private void DoDisplay()
        {
            // The thread opens its own view and looks the item up again, because the view checked
            // in TryToDisplay is already disposed.
            using (PIMView view = new PIMView())
            {
                try
                {
					IItem item = view.GetObject(id) as IItem;
                    if (item != null && item.CanDisplay)
                        item.Display();
                }
                catch (Exception ex)
                {
                    ErrorHandling.ShowErrorForException(ex, id);
                }
            }
        }


        public static bool Display(string id)
        {
			lock (helpers.SyncRoot)
			{
				string source;
				string localid;

				PIMID.ParseID(id, out source, out localid);

				DisplayContactHelper helper = (DisplayContactHelper)helpers[source];
				if (helper == null)
				{
					helper = new DisplayContactHelper();
					helpers.Add(source, helper);
				}

				return helper.TryToDisplay(id);
			}
        }
	}
}
