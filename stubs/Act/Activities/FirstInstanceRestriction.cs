// Stand-in for the ACT! SDK: Act.Framework.Activities.FirstInstanceRestriction, which instances of recurring activities a query gives.
namespace Act.Framework.Activities
{
	public enum FirstInstanceRestriction
	{
		All = 0,
		FirstInstanceOnly = 1,
		IncludeResponses = 2
	}
}
