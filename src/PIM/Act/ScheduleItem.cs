#region Using directives

using System;
using SyriFen.PIM.BaseClasses;
using SyriFen.Contacts;

#endregion

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// A scheduled ACT! activity (a to-do), dated by its end time. Deleted mirrors whether the
	/// activity was absent from the database when the item was built.
	/// </summary>
	class ScheduleItem : BaseScheduleItem
	{
		private readonly IFolder parent;
		private readonly string name;
		private readonly bool deleted;

		public ScheduleItem(IFolder parent, string subject, string content, DateTime date,
			bool exists, string id, IEmail[] recipients)
		{
			this.parent = parent;
			this.name = subject;
			this.deleted = (!exists);
			base.Subject = subject;
			base.Content = content;
			base.Date = date;
			base.Recipients = recipients;
			base.ID = PIMID.BuildID(Constants.SourceName, id);
		}

		#region Implementation of BaseScheduleItem

		public override bool CanDisplay
		{
			get
			{
				return true;
			}
		}

		public override bool Deleted
		{
			get
			{
				return this.deleted;
			}
		}

		public override bool Display()
		{
			string id = base.ID.Substring(Tools.IDPrefixLength);
			Tools.ShowItem((int)Constants.ActWindows.ACTIVITIES, id);
			return true;
		}

		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override IFolder Folder
		{
			get
			{
				return this.parent;
			}
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		#endregion
	}
}
