// Stand-in for the ACT! SDK: Act.Framework.Activities.ActivityBase, what every activity has: its contacts.
using System.Collections.Generic;

namespace Act.Framework.Activities
{
	public abstract class ActivityBase
	{
		public readonly List<ActivityContact> ActivityContacts = new List<ActivityContact>();
	}
}
