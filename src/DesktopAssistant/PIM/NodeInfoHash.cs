/*
 * Indexes NodeInfo objects by their Key in a Hashtable for lookup by key and for enumeration in no
 * set order. AddRange flattens a whole tree into the index. Serialization stores the hashtable as
 * one entry.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace SyriFen.DesktopAssistant.PIM {

	[Serializable]
	public class NodeInfoHash : ICollection, ISerializable {

		private Hashtable hash = new Hashtable();

		public NodeInfoHash() {}

		/// <summary>
		/// A node whose key is already present replaces the earlier node; a null key makes the
		/// Hashtable throw.
		/// </summary>
		public void Add(NodeInfo node) {
			hash[node.Key] = node;
		}

		/// <summary>
		/// Adds each node and then recurses into its children, so descendants at any depth are
		/// indexed.
		/// </summary>
		public void AddRange(NodeInfoList nodes) {
			foreach (NodeInfo node in nodes) {
				Add(node);
				AddRange(node.Nodes);
			}
		}

		public void Clear() {
			hash.Clear();
		}

		public NodeInfo this[object key] {
			// Returns null for a key that is not present.
			get { return (NodeInfo)hash[key]; }
		}

		#region ICollection members

		public bool IsSynchronized {
			get { return hash.IsSynchronized; }
		}

		public int Count {
			get { return hash.Count; }
		}

		public void CopyTo(NodeInfo[] array, int index) {
			if (array == null) {
				throw new ArgumentNullException("array");
			}

			hash.Values.CopyTo(array, index);
		}

		public void CopyTo(Array array, int index) {
			if (array == null) {
				throw new ArgumentNullException("array");
			}

			hash.Values.CopyTo(array, index);
		}

		public object SyncRoot {
			get { return hash.SyncRoot; }
		}

		#endregion ICollection members
		#region IEnumerable members

		/// <summary>
		/// Yields the stored nodes, not their keys.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return hash.Values.GetEnumerator();
		}

		#endregion IEnumerable members
		#region ISerializable members

		public NodeInfoHash(SerializationInfo info, StreamingContext context) {
			hash = (Hashtable)info.GetValue("hash", typeof(Hashtable));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("hash", hash);
		}

		#endregion ISerializable members
	}
}
