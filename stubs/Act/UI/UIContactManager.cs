// Stand-in for the ACT! SDK: Act.UI.UIContactManager, shows contacts in the window; it keeps what it was asked to show.
using Act.Framework.Contacts;

namespace Act.UI
{
	public class UIContactManager
	{
		private readonly ActApplication app;

		internal UIContactManager(ActApplication app)
		{
			this.app = app;
		}

		public bool DetailViewShown { get; private set; }

		public void ShowContact(Contact contact)
		{
			app.SetCurrentContact(contact);
		}

		public void ShowDetailView()
		{
			DetailViewShown = true;
		}
	}
}
