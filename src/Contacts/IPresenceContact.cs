/*
 * A contact's login on a presence network, with display name, label and provider. It is
 * IComparable, so these entries can be sorted. Status and self flag are marked obsolete.
 */
using System;

namespace SyriFen.Contacts
{
	public interface IPresenceContact : IComparable
	{
		string LoginName			 {set;get;}
		string DisplayName			 {set;get;}
		bool Favorite				 {set;get;}
		string Label				 {set;get;}
		PresenceProvider PresenceProvider{set;get;}
        
		/// <summary>
		/// Kept on the interface, so implementers must still supply it even though callers are
		/// steered away.
		/// </summary>
		[Obsolete("This should not be used. Use Presence component from Core!")]
		PresenceStatus PresenceStatus{set;get;}
		ContactType ContactType		 {set;get;}

		/// <summary>
		/// Also still required of implementers, although marked obsolete.
		/// </summary>
		[Obsolete("This should not be used. Use Presence component from Core!")]
		bool IsSelf{get;}
	}
}
