// Stand-in for the ACT! SDK: Act.Framework.Activities.ActivityList, a list of activities.
using System.Collections.Generic;

namespace Act.Framework.Activities
{
	public class ActivityList : List<Activity>
	{
	}
}
