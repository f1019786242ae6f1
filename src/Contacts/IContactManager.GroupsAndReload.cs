/*
 * Adds group membership lookup, parent group lookup, contact deletion and a full reload to the
 * contact manager.
 */
using System;
using System.Collections;
using SyriFen.Database;

namespace SyriFen.Contacts
{
    [System.CLSCompliant(false)]
	public partial interface IContactManager
	{
		int[] GetGroupIdsForContact(IContact c);
		/// <summary>
		/// opContext names the caller, such as a sync pass, that asks for the deletion.
		/// </summary>
		void DestroyContact(IContact contact, OperationContext opContext);
		void Reload();
		int GetParentGroupId(IGroup group);
	}
}
