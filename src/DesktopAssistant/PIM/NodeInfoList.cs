/*
 * Keeps NodeInfo objects in insertion order in an ArrayList. It serves as the child list of
 * NodeInfo and the root list of TreeInfo, and it serializes as that single list.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace SyriFen.DesktopAssistant.PIM {

	[Serializable]
	public class NodeInfoList : ICollection, ISerializable {

		private ArrayList list = new ArrayList();

		public NodeInfoList() {}

		/// <summary>
		/// Rejects null so the casts in the indexer and in callers that enumerate meet a NodeInfo;
		/// duplicates are accepted.
		/// </summary>
		public void Add(NodeInfo node) {
			if (node == null) {
				throw new ArgumentException("node");
			}

			list.Add(node);
		}

		public void Clear() {
			list.Clear();
		}

		public NodeInfo this[int idx] {
			// Outside 0 to Count-1 the ArrayList throws ArgumentOutOfRangeException.
			get { return (NodeInfo)list[idx]; }
		}

		#region ICollection members

		public bool IsSynchronized {
			get { return list.IsSynchronized; }
		}

		public int Count {
			get { return list.Count; }
		}

		/// <summary>
		/// The target array needs room for Count elements from index onward.
		/// </summary>
		public void CopyTo(NodeInfo[] array, int index) {
			if (array == null) {
				throw new ArgumentNullException("array");
			}

			list.CopyTo(array, index);
		}

		public void CopyTo(Array array, int index) {
			if (array == null) {
				throw new ArgumentNullException("array");
			}

			list.CopyTo(array, index);
		}

		public object SyncRoot {
			get { return list.SyncRoot; }
		}

		#endregion ICollection members
		#region IEnumerable members

		public IEnumerator GetEnumerator() {
			return list.GetEnumerator();
		}

		#endregion IEnumerable members
		#region ISerializable members

		public NodeInfoList(SerializationInfo info, StreamingContext context) {
			list = (ArrayList)info.GetValue("list", typeof(ArrayList));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("list", list);
		}

		#endregion ISerializable members
	}
}
