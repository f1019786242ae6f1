/*
 * Keeps the last list of AdviseItems and, on each MAPI notification, queries again and merges the
 * old and new lists in order. An id found only in the old list fires a removal, and a shared id
 * with a changed modification time fires a change with the old item. Ids found only in the new
 * list fire nothing. Both lists must be sorted by AdviseItem order.
 */
using System;
using System.Collections;
using MAPISharp;

namespace SyriFen.PIM.WAB
{
    class EventGenerator : IMAPIAdviseSink
    {
        public EventGenerator (PIMSource source, IFolder folder)
        {
            this.source = source;
            this.folder = folder;
            this.items = source.GetAdviseItems ();
        }

        public int OnNotify (object info)
        {
            UpdateState ();

            return 0;
        }

        void UpdateState ()
        {
            IList items1 = items;
            // this does the physical query
            IList items2 = source.GetAdviseItems ();

            int i1 = 0;
            int i2 = 0;

            // compare entire set once both sides have updated
            while (i1 < items1.Count && i2 < items2.Count)
            {
                AdviseItem item1 = (AdviseItem) items1[i1];
                AdviseItem item2 = (AdviseItem) items2[i2];

                // Example: old [A, B] and new [B', C] with B' newer gives A as removed, B as
                // changed, and then C is skipped.
                switch (item1.CompareTo (item2))
                {
                    case -1:
                        source.Fire (item1, false);
                        i1 += 1;
                        break;

                    case 0:
                        if (item1.ModTime != item2.ModTime)
                        {
                            source.Fire (item1, true);
                        }

                        i1 += 1;
                        i2 += 1;
                        break;

                    case 1:
                        i2 += 1;
                        break;
                }
            }

            // upload all the removed items
            while (i1 < items1.Count)
            {
                AdviseItem item1 = (AdviseItem) items1[i1++];

                source.Fire (item1, false);
            }

            // commit to new values
            items = items2;
        }

        PIMSource source;
        IFolder folder;
        IList items;
    }
}
