/*
 * Holds one address-book entry as seen at one query: an id built from "wab" and the hex form of
 * its entry id, its last modification time, and the raw cells. Items are ordered by id so that
 * EventGenerator can merge two sorted snapshots.
 */
using System;
using MAPISharp;

namespace SyriFen.PIM.WAB
{
    class AdviseItem : IComparable
    {
        public AdviseItem (MAPICell[] cells)
        {
            byte[] entryid = (byte[]) Tools.Find (cells, 
                MAPITag.PR_ENTRYID, null);

            id = PIMID.BuildID ("wab", Tools.EncodeBinary (entryid));
            modTime = (DateTime) Tools.Find (cells, 
                MAPITag.PR_LAST_MODIFICATION_TIME, DateTime.MinValue);
            this.cells = cells;
        }

        public static int Compare (AdviseItem a, AdviseItem b)
        {
            // Math.Sign reduces the string comparison to -1, 0 or 1, the only values
            // EventGenerator's switch handles.
            return Math.Sign (String.Compare (a.id, b.id));
        }

        public string ID
        {
            get { return id; }
        }

        public DateTime ModTime
        {
            get { return modTime; }
        }

        public MAPICell[] Cells
        {
            get { return cells; }
        }

        public int CompareTo (object b)
        {
            return Compare (this, (AdviseItem) b);
        }

        private string id;
        private DateTime modTime;
        private MAPICell[] cells;
    }
}
