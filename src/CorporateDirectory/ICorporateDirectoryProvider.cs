/*
 * Describes a directory source with a login lifecycle. Login and Logout report success as a bool,
 * IsLoggedIn exposes the state, and the LoggedIn, LoggedOut and Changed events notify subscribers.
 */
using System;
using SyriFen.Contacts;
using SyriFen.YA3;
using System.Reflection;

namespace SyriFen.CorporateDirectory
{
	public interface ICorporateDirectoryProvider
	{
		bool Login(Object credentials);
		bool Logout();

		IContact[] GetContacts();
		ContactGroup GetRootGroup();
		ContactGroup[] FindGroups(IContact c);
		IYAAccountInfo GetAccountInfo(IContact c);

		DateTime LastUpdate
		{
			get;
		}
		PropertyInfo[] GetManagedProperties();

		// Events
		event ChangedEventHandler Changed;
		event LoginEventHandler LoggedIn;
		event LoginEventHandler LoggedOut;

		bool IsLoggedIn
		{
			get;
		}
		string Name
		{
			get;
		}
	}
}
