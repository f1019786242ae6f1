using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SyriFen.PIM;

namespace SyriFen.DesktopAssistant.PIM
{
    /// <summary>Represents a contact location.</summary>
    [Serializable]
    public sealed class ContactLocation : ISerializable
    {
        /// <summary>
        /// A contact folder or message store. ID and Object locate it; SourceName and FolderPath
        /// name and sort it.
        /// </summary>
        private string sourceName = String.Empty;

        /// <summary>The source name.</summary>
        public string SourceName
        {
            get { return sourceName; }
            set
            {
                // Null is rejected here because Combine, ByNameComparer and ByNameHashCodeProvider
                // call members on these strings.
                if (value == null)
                    throw new ArgumentNullException("value");
                sourceName = value;
            }
        }

        private string folderName = String.Empty;

        /// <summary>The folder name.</summary>
        public string FolderName
        {
            get { return folderName; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                folderName = value;
            }
        }

        private string folderPath = String.Empty;

        /// <summary>The folder path.</summary>
        public string FolderPath
        {
            get { return folderPath; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                folderPath = value;
            }
        }

        private string id = String.Empty;

        /// <summary>The identifier.</summary>
        public string ID
        {
            get { return id; }
            set
            {
                if (id == null)
                    throw new ArgumentNullException("value");
                id = value;
            }
        }

        private WellKnownObject obj;

        /// <summary>The well known object.</summary>
        public WellKnownObject Object
        {
            get { return obj; }
            set { obj = value; }
        }


        /// <summary>Returns a key that accurately identified the storage but not necessarily the location.</summary>
        public object Key
        {
            // Equal for two locations with the same ID and Object even when their names or paths
            // differ. Locations built from a parent and a folder leave Object at its default
            // value.
            get { return new KeyPair(id, obj); }
        }


        private static string Combine(string a, string b)
        {
            // Example: Combine("", "B") gives "B", and Combine("A", "B") gives "A\B".
            return a.Length <= 0 ? b : a + @"\" + b;
        }

        private object data;

        /// <summary>The application data.</summary>
        public object Data
        {
            get { return data; }
            set { data = value; }
        }


        /// <summary>Initializes a new ContactLocation instance.</summary>
        public ContactLocation()
        {
        }
        
        /// <summary>Initializes a new ContactLocation instance.</summary>
        /// <param name="source">The source.</param>
        public ContactLocation(PIMViewSource source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // A store-level location has an empty folder name and path, and Object set to
            // RootFolder.
            sourceName = source.DisplayName;
            folderName = String.Empty;
            folderPath = String.Empty;
            id = source.ID;
            obj = WellKnownObject.RootFolder;
        }
        
        /// <summary>Initializes a new ContactLocation instance.</summary>
        /// <param name="parent">The parent folder location.</param>
        /// <param name="folder">The folder.</param>
        public ContactLocation(ContactLocation parent, IFolder folder)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");
            if (folder == null)
                throw new ArgumentNullException("folder");

            // Keeps the parent's source name and extends its path by one level. Object is not
            // copied from the parent.
            sourceName = parent.sourceName;
            folderName = folder.Name;
            folderPath = Combine(parent.folderPath, folder.Name);
            id = folder.ID;
        }

        /// <summary>
        /// The ObjectNotFoundException is caught below with every other failure, so callers get
        /// either a folder or null.
        /// </summary>
        public IFolder Resolve(PIMView view)
        {
            try
            {
                IFolder folder = view.GetObject(id, obj) as IFolder;
                if (folder == null)
                    throw new ObjectNotFoundException(id);
                return folder;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>Creates a copy of this location.</summary>
        public ContactLocation Clone()
        {
            // Data is copied by reference, so the clone and the original share the same data
            // object.
            ContactLocation location = new ContactLocation();
            location.sourceName = sourceName;
            location.folderName = folderName;
            location.folderPath = folderPath;
            location.id = id;
            location.obj = obj;
            location.data = data;

            return location;
        }
        

        #region ISerializable Members
        
        /// <summary>Initializes a new ContactLocation instance.</summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The serialization context.</param>
        public ContactLocation(SerializationInfo info, StreamingContext context)
        {
            // Every name read here must match one written by GetObjectData. GetString and GetValue
            // throw when a name is absent.
            sourceName = info.GetString("sourceName");
            folderName = info.GetString("folderName");
            folderPath = info.GetString("folderPath");
            id = info.GetString("id");
            obj = (WellKnownObject)info.GetValue("obj", typeof(WellKnownObject));
            data = info.GetValue("data", typeof(object));
		}


		/// <summary>
        /// Retrieves the object data from the serialization manager.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("sourceName", sourceName);
            info.AddValue("folderName", folderName);
            info.AddValue("folderPath", folderPath);
            info.AddValue("id", id);
            info.AddValue("obj", obj);
            info.AddValue("data", data);
		}
        #endregion


        /// <summary>
        /// Value equality over id and obj. Serializable so that a Key can itself be serialized.
        /// </summary>
        [Serializable]
        private class KeyPair : ISerializable
        {
            private readonly string id;
            private readonly WellKnownObject obj;


            public KeyPair(string id, WellKnownObject obj)
            {
                this.id = id;
                this.obj = obj;
            }


            public override int GetHashCode()
            {
                // Equal pairs give equal sums, as Equals requires. A null id throws
                // NullReferenceException here.
                return (id.GetHashCode() + obj.GetHashCode());
            }


            public override bool Equals(object other)
            {
                KeyPair rhs = other as KeyPair;
                return (rhs != null && id == rhs.id && obj == rhs.obj);
            }


            #region ISerializable Members

            public KeyPair(SerializationInfo info, StreamingContext context)
            {
                id = info.GetString("id");
                obj = (WellKnownObject)info.GetValue("obj", typeof(WellKnownObject));
            }


            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("id", id);
                info.AddValue("obj", obj);
            }
            #endregion
        }



        /// <summary>
        /// Implements a IComparer that compares two ContactLocations by name.
        /// This comparer can be passed to the List.Sort functions.
        /// </summary>
        public class ByNameComparer : IComparer<ContactLocation>
        {
            public ByNameComparer()
            {
            }

            #region IComparer<ContactLocation> Members

            /// <summary>
            /// Compares two ContactLocation instances.
            /// </summary>
            /// <param name="a">The first instance to be compared.</param>
            /// <param name="b">The second instance to be compared.</param>
            /// <returns>A positive value if a sorts after b, 0 if a equals b and a negative value if a sorts before b.</returns>
            public int Compare(ContactLocation a, ContactLocation b)
            {
                // Nulls sort first. Otherwise sorts by source name, then folder path, both
                // compared with culture-sensitive string.CompareTo.
                if (a == null && b == null)
                    return 0;
                if (a == null)
                    return -1;
                if (b == null)
                    return 1;

                int r = a.sourceName.CompareTo(b.sourceName);
                if (r != 0)
                    return r;

                return a.folderPath.CompareTo(b.folderPath);
            }

            #endregion

        }

    /// <summary>
    /// Implements a Hashprovider that compares two ContactLocations by name.
    /// </summary>
    public class ByNameHashCodeProvider:IEqualityComparer<ContactLocation>
    {
            public ByNameHashCodeProvider()
            {
            }

            #region IEqualityComparer<ContactLocation> Members

            /// <summary>
            /// Compares two ContactLocation instances.
            /// </summary>
            /// <param name="a">The first instance to be compared.</param>
            /// <param name="b">The second instance to be compared.</param>
            /// <returns>Whether the two instances are equal.</returns>
        public bool Equals(ContactLocation a, ContactLocation b)
            {
                // Equal by source name and folder path alone; ID, Object and Data are ignored.
                if (a == null && b == null)
                    return true;
                if (a == null || b == null)
                    return false;
                return (a.sourceName == b.sourceName && a.folderPath == b.folderPath);
            }

            /// <summary>
            /// Computes the hashcode of an object.
            /// </summary>
            /// <param name="a">The instance against which the hashcode is to be computed.</param>
            /// <returns>The hashcode.</returns>
            public int GetHashCode(ContactLocation a)
            {
                // Sum of the two field hashes, or 0 for null, matching the fields compared by
                // Equals.
                return ((a != null) ? (a.sourceName.GetHashCode() + a.folderPath.GetHashCode()) : 0);
            }

            #endregion
        }
    }


    /// <summary>
    /// Wraps a List&lt;ContactLocation&gt;. It serializes the list under "list" and also reads an
    /// older ArrayList form.
    /// </summary>
    [Serializable]
    public class ContactLocationList : ICollection<ContactLocation>, ISerializable
    {


        public ContactLocationList()
        {
        }


        public void Sort(IComparer<ContactLocation> comparer)
        {
            if (comparer == null)
                throw new ArgumentNullException("comparer");

            list.Sort(comparer);
        }


        public ContactLocation this[int idx]
        {
            get { return list[idx]; }
            set { list[idx] = value; }
        }


        public void Add(ContactLocation location)
        {
            // Null entries are rejected.
            if (location == null)
                throw new ArgumentNullException();

            list.Add(location);
        }

        // ICollection members. List<T> takes care of these methods so just
        // wrap it.
        #region ICollection<ContactLocation> Members
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Contains and Remove use ContactLocation's default equality, which is reference equality
        /// because it does not override Equals.
        /// </summary>
        public bool Contains(ContactLocation item)
        {
            return list.Contains(item);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void CopyTo(ContactLocation[] array, int index)
        {
            list.CopyTo(array, index);
        }

        public bool Remove(ContactLocation item)
        {
            return list.Remove(item);
        }
        #endregion


		/// <summary>
		/// A foreach over this class binds to this public method, so elements arrive as object and
		/// are cast to the loop variable's type.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

        /// <summary>
        /// The initializer runs before the deserializing constructor body, so after a failed read
        /// the list is empty, not null.
        /// </summary>
        private readonly List<ContactLocation> list = new List<ContactLocation>();

        #region ISerializable Members

        public ContactLocationList(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // First tries the List<ContactLocation> form. InvalidCastException means an
                // ArrayList was stored; its ContactLocation entries are copied and all others are
                // dropped. Any other failure leaves the list empty.
                list = (List<ContactLocation>)info.GetValue("list", typeof(List<ContactLocation>));
            }
            catch (InvalidCastException)
            {
                try
                {
                    // Se gestiona la posibilidad de que la informacion venga serializada como ArrayList
                    // y no como List<ContactLocation>
                    ArrayList oldList = (ArrayList)info.GetValue("list", typeof(ArrayList));
                    foreach (object item in oldList)
                    {
                        if (item != null && item is ContactLocation)
                            list.Add(item as ContactLocation);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch
            {
                // catch exception if deserialization fails, so the program's initialization continues, 
                // especially when the assistant is first run.
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stored under "list", the name the deserializing constructor reads.
            info.AddValue("list", list);
        }
        #endregion

        #region IEnumerable<ContactLocation> Members

        IEnumerator<ContactLocation> IEnumerable<ContactLocation>.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion
    }
}
