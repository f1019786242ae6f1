using System;
using System.Collections;

namespace SyriFen.Collaboration
{
	/// <summary>
	///		Comparator of Collaboration configurations. 
	///		Compares just using owner and topic fields. 
	///		This comparation is used to identify collaboration 
	///		configurations that conflict
	/// </summary>
	public class CollaborationComparatorByOwner : IComparer
	{
		/// <summary>
		/// Collaboration Configuration Comparator constructor
		/// </summary>
		public CollaborationComparatorByOwner()
		{
		}
		#region IComparer Members

		/// <summary>
		/// Orders by owner first, then by topic, so two settings with the same owner and topic
		/// compare as zero and count as conflicting.
		/// </summary>
		public int Compare(object x, object y)
		{
			CollaborationSettings config1 = x as CollaborationSettings;
			CollaborationSettings config2 = y as CollaborationSettings;
			// Any argument that is null or not a CollaborationSettings throws instead of being
			// ordered.
			if (config1 == null || config2 == null)
			{
				throw (new ApplicationException("Objects to compare must be of type "+typeof(CollaborationSettings).FullName));
			}
			int ownerEval = config1.Owner.CompareTo(config2.Owner);
			if (ownerEval < 0) 
			{
				return -1;
			} 
			else if (ownerEval > 0) 
			{
				return 1;
			} 
			// A null Owner or Topic on the first argument throws here.
			return config1.Topic.CompareTo(config2.Topic);
		}

		#endregion
	}
}
