/*
 * Queue that keeps one entry per key. GetKey maps an item to its key, here the item itself, and a
 * side Hashtable records which keys are queued, all under SyncRoot.
 */
using System;
using System.Collections;

namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// A queue that ignores items whose key is already queued.
	/// </summary>
	internal class HashQueue : Queue
	{
        private IDictionary hash = new Hashtable();


        protected virtual object GetKey(object item)
        {
            return item;
        }
        

        public override bool Contains(object item)
        {
            lock (SyncRoot)
            {
                object key = GetKey(item);
                return hash.Contains(key);
            }
        }


        public override void Enqueue(object item)
        {
            lock (SyncRoot)
            {
                object key = GetKey(item);
                // A duplicate key is dropped, not replaced; for example, enqueuing A, A, B leaves
                // A, B queued.
                if (!hash.Contains(key))
                {
                    hash.Add(key, item);
                    base.Enqueue(item);
                }
            }
        }


        public override object Dequeue()
        {
            lock (SyncRoot)
            {
                object item = base.Dequeue();
                object key = GetKey(item);
                // Removing the key on dequeue lets the same key be queued again later.
                hash.Remove(key);
                return item;
            }
        }


        public object this[object key]
        {
            get
            {
                lock (SyncRoot)
                {
                    return hash[key];
                }
            }
        }
	}
}
