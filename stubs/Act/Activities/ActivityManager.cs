// Stand-in for the ACT! SDK: Act.Framework.Activities.ActivityManager, the activities of the logged-on database.
using Act.Framework.Contacts;

namespace Act.Framework.Activities
{
	public class ActivityManager
	{
		private readonly ActFramework framework;

		internal ActivityManager(ActFramework framework)
		{
			this.framework = framework;
		}

		/// <summary>
		/// The activities the contact organizes or is scheduled with (the stand-in keeps no recurring
		/// instances, so every restriction gives the same).
		/// </summary>
		public ActivityList GetActivitiesForContact(Contact contact, FirstInstanceRestriction restriction)
		{
			ActivityList list = new ActivityList();
			if (contact == null)
				return list;
			ActDatabase db = framework.Database;
			lock (db.Activities)
			{
				foreach (Activity activity in db.Activities)
				{
					activity.ExistsInDB = true;
					bool with = activity.Organizer != null && activity.Organizer.Key == contact.ID;
					foreach (ActivityContact scheduled in activity.ActivityContacts)
						with |= scheduled.ContactID == contact.ID;
					if (with)
						list.Add(activity);
				}
			}
			return list;
		}
	}
}
