/*
 * Each directory read takes updateTime by ref, so a call can hand a changed timestamp back to its
 * caller.
 */
using System;
using SyriFen.Library;

namespace SyriFen.CorporateDirectory
{
	public interface ICorporateDirectory
	{
		object[] GetCorporateDirectory(ref DateTime updateTime);

		IContactMembership[] GetCorporateDirectoryWithNewContact(ref DateTime updateTime);

		IContactMembership[] GetManagedCorporateDirectoryWithNewContact(ref DateTime updateTime);
	}
}
