// Stand-in for the ACT! SDK: Act.Framework.Activities.ActivityContact, a contact scheduled with an activity.
using System;

namespace Act.Framework.Activities
{
	public class ActivityContact
	{
		public ActivityContact(Guid contactID, string displayName, string emailAddress)
		{
			ContactID = contactID;
			DisplayName = displayName;
			EmailAddress = emailAddress;
		}

		public Guid ContactID { get; private set; }

		public string DisplayName { get; private set; }

		public string EmailAddress { get; private set; }
	}
}
