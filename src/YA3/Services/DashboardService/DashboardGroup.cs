/*
 * Holds a named group of dashboard items in a form XmlSerializer can read and write, with id, name
 * and singular as attributes and the items as item children of a dashboarditems element. Clone
 * copies the group and each of its items, and equality compares id, name and the items in order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyriFen.YA3.Services.DashboardService {
	[Serializable, XmlRoot("dashboardgroup")]
	public class DashboardGroup {
		string id, name;
		bool singular;
		List<DashboardItem> items = new List<DashboardItem>();

		public DashboardGroup(string id, string name,
			bool singular) {
			this.id = id;
			this.name = name;
			this.singular = singular;
		}

		public DashboardGroup(string id, string name) : this(id, name, false) {}

		/// <summary>
		/// XmlSerializer needs this parameterless constructor; id and name stay null until their
		/// properties are set.
		/// </summary>
		public DashboardGroup() {}

		[XmlArray("dashboarditems"), XmlArrayItem("item")]
		public List<DashboardItem> Items {
			get { return items; }
			set { items = value; }
		}

		[XmlAttribute("id")]
		public string Id {
			get { return id; }
			set { id = value; }
		}

		[XmlAttribute("name")]
		public string Name {
			get { return name; }
			set { name = value; }
		}

		[XmlAttribute("singular")]
		public bool Singular {
			get { return singular; }
			set { singular = value; }
		}

		public DashboardGroup Clone() {
			DashboardGroup newGroup = new DashboardGroup(id, name, singular);
			foreach(DashboardItem item in items) {
				newGroup.items.Add( item.Clone() );
			}
			return newGroup;
		}

		public override bool Equals(object obj) {
			DashboardGroup group = obj as DashboardGroup;
			if (group != null) {
				// Singular is not compared, so groups that differ only in that flag are equal.
				if (id != group.id || name != group.name) return false;
				if (items.Count != group.items.Count) return false;
				// Items must match pairwise in the same order, so [a, b] and [b, a] are not equal.
				for(int i = 0; i < items.Count; i++) {
					if (!items[i].Equals(group.items[i])) return false;
				}
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			// Hashes only the id, which equal groups always share; a null id makes this throw.
			return id.GetHashCode();
		}
	}
}
