/*
 * A fixed-size store of contact arrays keyed by phone number, 15 slots by default. Lookups scan
 * every slot for an exact string match. An add fills the first empty slot, and only when all slots
 * are full does it overwrite them round-robin, starting at slot 0.
 */
namespace SyriFen.YA3.ContactResolver
{
	internal class ContactsCache
	{
		#region Declarations
		private readonly uint CacheSize;

		private readonly Entry[] slots;

		private int nextSlot;
		#endregion

		#region Constructors
		public ContactsCache() : this(15)
		{
		}

		public ContactsCache(uint cacheSize)
		{
			CacheSize	= cacheSize;

			slots		= new Entry[CacheSize];

			nextSlot	= -1;
		}

		#endregion

		#region Methods
		/// <summary>
		/// Duplicates are not checked, and a slot freed by RemoveEntry is reused before nextSlot
		/// moves. Example: with 15 full slots, the next three adds replace slots 0, 1 and 2.
		/// </summary>
		public void AddEntry(string phoneNumber, SyriFen.Contacts.IContact[] contacts)
		{
			for(int slot = 0; slot < slots.Length; slot++)
			{
				if(slots[slot] == null)
				{
					slots[slot] = new Entry(phoneNumber, contacts);
					return;
				}
			}

			nextSlot		= (nextSlot + 1) % slots.Length;

			slots[nextSlot]	= new Entry(phoneNumber, contacts);
		}

		public bool Contains(string phoneNumber)
		{
			return GetIdxOfEntry(phoneNumber) != -1;
		}

		public SyriFen.Contacts.IContact[] GetEntry(string phoneNumber)
		{
			int idx = GetIdxOfEntry(phoneNumber);

			if(idx != -1)
			{
				return slots[idx].Contacts;
			}

			return null;
		}

		/// <summary>
		/// Returns the first slot holding the number, or -1.
		/// </summary>
		private int GetIdxOfEntry(string phoneNumber)
		{
			for(int slot = 0; slot < slots.Length; slot++)
			{
				if(slots[slot] != null && slots[slot].PhoneNumber == phoneNumber)
				{
					return slot;
				}
			}

			return -1;
		}

		public void RemoveEntry(string phoneNumber)
		{
			int idx = GetIdxOfEntry(phoneNumber);

			if(idx != -1)
			{
				slots[idx] = null;
			}
		}
		#endregion

		#region Helper Classes
		private class Entry
		{
			#region Member variables

			public readonly string PhoneNumber;

			public readonly SyriFen.Contacts.IContact[] Contacts;
			#endregion

			#region Constructors
			public Entry(string phoneNumber, SyriFen.Contacts.IContact[] contacts)
			{
				PhoneNumber		= phoneNumber;
				Contacts		= contacts;
			}
			#endregion
		}
		#endregion
	}
}
