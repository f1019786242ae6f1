/*
 * Describes one dashboard entry as a display name, the id of the action to run and the target
 * string given to that action. The name and action are serialized as attributes and the target as
 * an element, and Clone and Equals both use all three strings.
 */
using System;
using System.Xml.Serialization;

namespace SyriFen.YA3.Services.DashboardService {
	[Serializable, XmlRoot("dashboarditem")]
	public class DashboardItem {
		string actionId, target, name;

		public DashboardItem(string name, string actionId, string target) {
			this.name = name;
			this.actionId = actionId;
			this.target = target;
		}

		public DashboardItem() {}

		[XmlAttribute("action")]
		public string ActionId {
			get { return actionId; }
			set { actionId = value; }
		}

		[XmlElement("target")]
		public string Target {
			get { return target; }
			set { target = value; }
		}

		[XmlAttribute("name")]
		public string Name {
			get { return name; }
			set { name = value; }
		}

		public DashboardItem Clone() {
			return new DashboardItem(name, actionId, target);
		}

		public override bool Equals(object obj) {
			DashboardItem item = obj as DashboardItem;
			if (item != null && target == item.target && name == item.name &&
					actionId == item.actionId) {
				return true;
			}
			return false;
		}

		public override int GetHashCode() {
			// Joins the three strings with "::" so items that are equal under Equals hash alike; a
			// null field is concatenated as an empty string.
			return (name + "::" + target + "::" + actionId).GetHashCode();
		}
	}
}
