// Stand-in for the ACT! SDK: Act.UI.ApplicationState, the contact and company shown now.
using Act.Framework.Companies;
using Act.Framework.Contacts;

namespace Act.UI
{
	public class ApplicationState
	{
		public Contact CurrentContact { get; internal set; }

		public Company CurrentCompany { get; internal set; }
	}
}
