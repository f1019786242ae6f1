// Stand-in for the ACT! SDK: Act.UI.ActApplication, the ACT! main window a plug-in is given. LogOn, LogOff, SetCurrentContact, SetCurrentCompany, SetCurrentView and ExecuteCommand do what the user would do in ACT! and raise the same events.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.UI.Core;

namespace Act.UI
{
	public class ActApplication : Form
	{
		private readonly Dictionary<string, CommandHandler> commands = new Dictionary<string, CommandHandler>();

		public event EventHandler AfterLogon;
		public event EventHandler BeforeLogoff;
		public event EventHandler CurrentViewChanged;
		public event EventHandler CurrentContactChanged;
		public event EventHandler CurrentCompanyChanged;

		public ActApplication()
		{
			ActFramework = new ActFramework();
			Explorer = new ActExplorer();
			ApplicationState = new ApplicationState();
			UIContactManager = new UIContactManager(this);
			UIActivityManager = new UIActivityManager();
		}

		public ActFramework ActFramework { get; private set; }

		public ActExplorer Explorer { get; private set; }

		public ApplicationState ApplicationState { get; private set; }

		public UIContactManager UIContactManager { get; private set; }

		public UIActivityManager UIActivityManager { get; private set; }

		public void RegisterCommand(string command, CommandHandler handler, RegisterType registerType)
		{
			lock (commands)
			{
				CommandHandler existing;
				if (registerType == RegisterType.AddHandler && commands.TryGetValue(command, out existing))
					handler = existing + handler;
				commands[command] = handler;
			}
		}

		public void RevokeCommand(string command)
		{
			lock (commands) commands.Remove(command);
		}

		/// <summary>
		/// Runs the handler registered for the command, as a click on its menu item does.
		/// </summary>
		public void ExecuteCommand(string command)
		{
			CommandHandler handler;
			lock (commands)
			{
				if (!commands.TryGetValue(command, out handler))
					return;
			}
			handler(command);
		}

		public void LogOn(string databaseFile, string userName, string password)
		{
			ActFramework.LogOn(databaseFile, userName, password);
			Raise(AfterLogon);
		}

		public void LogOff()
		{
			Raise(BeforeLogoff);
			ActFramework.LogOff();
		}

		public void SetCurrentContact(Contact contact)
		{
			ApplicationState.CurrentContact = contact;
			Raise(CurrentContactChanged);
		}

		public void SetCurrentCompany(Company company)
		{
			ApplicationState.CurrentCompany = company;
			Raise(CurrentCompanyChanged);
		}

		public void SetCurrentView()
		{
			Raise(CurrentViewChanged);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
