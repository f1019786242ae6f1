/*
 * Stores one node of a tree: a key, a data object, child nodes, and expanded, checked and
 * recursive flags. Clone copies a node with or without its subtree. GetObjectData and the
 * serialization constructor write and read the same six named entries.
 */
using System;
using System.Runtime.Serialization;

namespace SyriFen.DesktopAssistant.PIM {

	[Serializable]
	public class NodeInfo : ISerializable {

		private object key;
		private object data;
		private NodeInfoList nodes = new NodeInfoList();

		private bool isExpanded;
		private bool isChecked;
		private bool isRecursive;

		public NodeInfo(object key) {
			this.key = key;
		}

		public object Key {
			get { return this.key; }
		}

		public object Data {
			get { return this.data; }
			set { this.data = value; }
		}

		public NodeInfoList Nodes {
			get { return this.nodes; }
		}

		public bool IsExpanded {
			get { return this.isExpanded; }
			set { this.isExpanded = value; }
		}

		public bool IsChecked {
			get { return this.isChecked; }
			set { this.isChecked = value; }
		}

		public bool IsRecursive {
			get { return this.isRecursive; }
			set { this.isRecursive = value; }
		}

		/// <summary>
		/// With preserveTree false the clone gets an empty child list; with true each child is
		/// cloned recursively. Key and Data are the same references as in the source node.
		/// </summary>
		public NodeInfo Clone(bool preserveTree) {
			NodeInfo clone = new NodeInfo(key);
			clone.Data = data;

			if (preserveTree) {
				foreach (NodeInfo node in nodes) {
					clone.nodes.Add(node.Clone(true));
				}
			}

			clone.isExpanded = this.isExpanded;
			clone.isChecked = this.isChecked;
			clone.isRecursive = this.isRecursive;

			return clone;
		}

		/// <summary>
		/// Reads back exactly the entries GetObjectData writes, so any renamed key must change in
		/// both places or GetValue throws.
		/// </summary>
		public NodeInfo(SerializationInfo info, StreamingContext context) {
			key = info.GetValue("key", typeof(object));
			data = info.GetValue("data", typeof(object));
			nodes = (NodeInfoList)info.GetValue("nodes", typeof(NodeInfoList));

			isExpanded = info.GetBoolean("isExpanded");
			isChecked = info.GetBoolean("isChecked");
			isRecursive = info.GetBoolean("isRecursive");
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("key", key);
			info.AddValue("data", data);
			info.AddValue("nodes", nodes);

			info.AddValue("isExpanded", isExpanded);
			info.AddValue("isChecked", isChecked);
			info.AddValue("isRecursive", isRecursive);
		}
	}
}
