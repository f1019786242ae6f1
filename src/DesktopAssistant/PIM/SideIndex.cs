/*
 * Two-way index between items and data values. Each side has its own Hashtable, both share one
 * Entry per pair, and one lock guards them.
 */
using System;
using System.Collections;

namespace SyriFen.DesktopAssistant.PIM
{
    public class SideIndex
    {
        private readonly object sync = new object();
        private readonly IDictionary itemHash = new Hashtable();
        private readonly IDictionary dataHash = new Hashtable();
        private class Entry
        {
            public object item;
            public object data;
        }

        public void Update(object item, object data)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            lock (sync)
            {
                if (itemHash.Contains(item))
                {
                    Entry entry = (Entry)itemHash[item];
                    itemHash.Remove(item);
                    // The data is unlinked only if it still points to this entry, since a later
                    // item may have taken the same data. Example: Update(1,"a"), Update(2,"a"),
                    // Update(1,null) leaves Retrieve("a") returning 2.
                    if (dataHash[entry.data] == entry)
                        dataHash.Remove(entry.data);
                }

                // Null data only removes the item's existing pairing.
                if (data != null)
                {
                    Entry entry = new Entry();
                    entry.item = item;
                    entry.data = data;
                    itemHash[item] = entry;
                    dataHash[data] = entry;
                }
            }
        }

        public object Retrieve(object data)
        {
            lock (sync)
            {
                Entry entry = (Entry)dataHash[data];
                return entry != null ? entry.item : null;
            }
        }
    }
}
