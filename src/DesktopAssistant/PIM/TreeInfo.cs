/*
 * Holds a node tree as a list of roots plus a key-indexed cache of nodes, and serializes both. The
 * two are filled independently, and PIMTools adds only to the cache.
 */
using System;
using System.Runtime.Serialization;

namespace SyriFen.DesktopAssistant.PIM {

	[Serializable]
	public class TreeInfo : ISerializable {

		private NodeInfoHash cache = new NodeInfoHash();
		private NodeInfoList nodes = new NodeInfoList();

		public TreeInfo() {}

		public NodeInfoHash Cache {
			get { return cache; }
		}

		public NodeInfoList Nodes {
			get { return nodes; }
		}

		/// <summary>
		/// With preserveTree the roots are deep-cloned and the cache is rebuilt from every node of
		/// that copy. Otherwise the roots stay empty and each cached node is cloned without
		/// children.
		/// </summary>
		public TreeInfo Clone(bool preserveTree) {
			TreeInfo clone = new TreeInfo();

			if (preserveTree) {
				foreach (NodeInfo node in nodes) {
					clone.nodes.Add(node.Clone(true));
				}

				clone.cache.AddRange(clone.nodes);
			} else {
				foreach (NodeInfo node in cache) {
					clone.cache.Add(node.Clone(false));
				}
			}

			return clone;
		}

		#region ISerializable members

		public TreeInfo(SerializationInfo info, StreamingContext context) {
			cache = (NodeInfoHash)info.GetValue("cache", typeof(NodeInfoHash));
			nodes = (NodeInfoList)info.GetValue("nodes", typeof(NodeInfoList));
		}
	
		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("cache", cache);
			info.AddValue("nodes", nodes);
		}

		#endregion ISerializable members
	}
}
