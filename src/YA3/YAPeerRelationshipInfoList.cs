/*
 * An ArrayList of peer relationship entries whose Clone builds a new list, presized to the current
 * count, holding each element's own Clone result. Every element must implement
 * IYAPeerRelationshipInfo, otherwise the foreach cast throws InvalidCastException.
 */
using System;
using System.Collections;

namespace SyriFen.YA3 {
	[Serializable]
	public class YAPeerRelationshipInfoList : ArrayList {
		public YAPeerRelationshipInfoList() : base() {
		}
        public YAPeerRelationshipInfoList(ICollection c) : base(c) {
		}
        public YAPeerRelationshipInfoList(int capacity) : base(capacity) {
		}

		public override object Clone() {
			YAPeerRelationshipInfoList yaPeerRelationshipInfoList = new YAPeerRelationshipInfoList(this.Count);

			foreach (IYAPeerRelationshipInfo yaPeerRelationshipInfo in this)
				yaPeerRelationshipInfoList.Add(yaPeerRelationshipInfo.Clone());

			return yaPeerRelationshipInfoList;
		}
	}
}
