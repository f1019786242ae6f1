/*
 * Keeps an ordered list of ContactManagerItem objects on top of CollectionBase. The typed add,
 * insert, lookup and remove methods all go through the inner List, so CollectionBase's hooks run
 * for each change. The overridden hooks throw ArgumentException for any value that is not a
 * ContactManagerItem, null included. An optional IComparer is fixed at construction and changes
 * how IndexOf, Contains and Remove find an item: with a comparer, an item matches when Compare
 * returns 0; without one, the ArrayList equality lookups are used.
 */
using System;
using System.Collections;

namespace SyriFen.Contacts
{
    /// <summary>
    /// A type safe collection of ContactManagerItem items
    /// </summary>
    [Serializable]
    public class ContactManagerItemCollection : CollectionBase
    {
        #region access to the items

        /// <summary>
        /// The setter goes through OnValidate and OnSet, so a null item is refused before it is
        /// stored.
        /// </summary>
        public ContactManagerItem this[int index]
        {
            get { return (ContactManagerItem)List[index]; }
            set { List[index] = value; }
        }

        public int Add(ContactManagerItem item)
        {
            // Returns the index that the inner list reports for the appended item.
            return List.Add(item as object);
        }

        public int IndexOf(ContactManagerItem item)
        {
            if (comparer == null)
            {
                return List.IndexOf(item as object);
            }

            // Linear scan in which the first stored item that compares equal wins, so with
            // duplicates the lowest index is returned.
            for (int i = 0; i < List.Count; i++)
            {
                if (comparer.Compare(List[i], item) == 0)
                    return i;
            }

            return -1;
        }

        public void Insert(int index, ContactManagerItem item)
        {
            List.Insert(index, item);
        }

        public void Remove(ContactManagerItem item)
        {
            // With a comparer, the item is found by comparison and removed by position. If nothing
            // compares equal, List.Remove falls back to the list's own equality lookup.
            int index = (comparer != null) ? IndexOf(item) : -1;
            if (index >= 0)
                List.RemoveAt(index);
            else
                List.Remove(item);
        }

        public bool Contains(ContactManagerItem item)
        {
            if (comparer == null)
            {
                return List.Contains(item as object);
            }

            foreach (ContactManagerItem item2 in List)
            {
                if (comparer.Compare(item2, item) == 0) return true;
            }
            
            return false;
        }

        #endregion
        #region type safety

        protected override void OnInsert(int index, object value)
        {
            if (!(value is ContactManagerItem))
                throw new ArgumentException("value must be of type " + typeof(ContactManagerItem).FullName, "value");

            base.OnInsert(index, value);
        }
        protected override void OnRemove(int index, object value)
        {
            if (!(value is ContactManagerItem))
                throw new ArgumentException("value must be of type " + typeof(ContactManagerItem).FullName, "value");

            base.OnRemove(index, value);
        }
        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (!(newValue is ContactManagerItem))
                throw new ArgumentException("newValue must be of type " + typeof(ContactManagerItem).FullName, "newValue");

            base.OnSet(index, oldValue, newValue);
        }
        protected override void OnValidate(object value)
        {
            // Null also fails the is test, so null items cannot enter the collection.
            if (!(value is ContactManagerItem))
                throw new ArgumentException("newValue must be of type " + typeof(ContactManagerItem).FullName, "newValue");

            base.OnValidate(value);
        }

        #endregion
        #region constructors

        public ContactManagerItemCollection()
            : base() { }

        public ContactManagerItemCollection(ICollection contactServiceItems)
            : base()
        {
            // Each element is cast as it is read, so a source element of another type throws
            // InvalidCastException, and a null element is refused by OnValidate.
            foreach (ContactManagerItem item in contactServiceItems)
            {
                this.Add(item);
            }
        }

        public ContactManagerItemCollection(IComparer comparer)
            : base()
        {
            this.comparer = comparer;
        }

        public ContactManagerItemCollection(ICollection contactServiceItems, IComparer comparer)
            : base()
        {
            this.comparer = comparer;
            foreach (ContactManagerItem item in contactServiceItems)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Null means default equality is used; only the constructors assign this field.
        /// </summary>
        private IComparer comparer;
        #endregion
    }
}
