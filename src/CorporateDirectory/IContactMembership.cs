using System;
using SyriFen.Contacts;

namespace SyriFen.CorporateDirectory
{
	public interface IContactMembership
	{
		IContact Contact
		{
			get;
		}

		// Array of parent arrays (i.e. DN arrays where first DN is the contact group
		// the contact belongs to, the second DN is the parent of that group, etc.,
		// until the root DN is reached.)
		string[][] Parents
		{
			get;
		}

		/// <summary>
		/// Returns group DNs for the contact, drawn from its parent chains.
		/// </summary>
		string[] GetGroupDNs();
	}
}
