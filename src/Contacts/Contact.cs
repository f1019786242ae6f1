/*
 * Contact holds a person's names, address, company and ids, plus arrays of phones, emails and
 * presence contacts, each with a chosen default. The full constructor assigns through the IContact
 * setters, which replace null strings and cut them to length limits. Replacing the phones, emails
 * or messengers works out which items were added and removed with GetDifferences, raises
 * ContactChanged asynchronously, and then brings the defaults into line with the new array. Equals
 * compares the three arrays ignoring order. Clone copies each element and points the defaults at
 * the copies, and serialization writes and reads the same named fields.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

using SyriFen.Text;
using SyriFen.Utilities;

namespace SyriFen.Contacts
{
	#region Contact Class
	[Serializable]
	public class Contact:IContact, ICloneable, ISerializable
	{
		/// <summary>
		/// Reads back each key that GetObjectData writes. String fields pass through
		/// StringTools.NotNull, while arrays, defaults and the defaultMessengers table come back as
		/// they were stored.
		/// </summary>
		public Contact(SerializationInfo info, StreamingContext context)
		{
			id = info.GetInt32("id");
			PIMType = (PIMType)info.GetValue("PIMType", typeof(PIMType));
			contactType = (ContactType)info.GetValue("contactType", typeof(ContactType));
			firstName = StringTools.NotNull(info.GetString("firstName"));
			middleName = StringTools.NotNull(info.GetString("middleName"));
			lastName = StringTools.NotNull(info.GetString("lastName"));
			address = StringTools.NotNull(info.GetString("address"));
			companyName = StringTools.NotNull(info.GetString("companyName"));
			phones = (IPhone[])info.GetValue("phones", typeof(IPhone[]));
			emails = (IEmail[])info.GetValue("emails", typeof(IEmail[]));
			messengers = (IPresenceContact[])info.GetValue("messengers", typeof(IPresenceContact[]));
			defaultEmail = (IEmail)info.GetValue("defaultEmail", typeof(IEmail));
			defaultMessengers = (Hashtable)info.GetValue("defaultMessengers", typeof(Hashtable));
			defaultPhone = (IPhone)info.GetValue("defaultPhone", typeof(IPhone));
			foreignKey = StringTools.NotNull(info.GetString("foreignKey"));
			accountId = info.GetInt32("accountId");
			friend = info.GetBoolean("friend");
			pictureURL =  StringTools.NotNull(info.GetString("pictureURL"));
		}

		/// <summary>
		/// Each shorter constructor chains to the six-argument one and fills missing values with
		/// InvalidID or empty strings.
		/// </summary>
		public Contact() : this(Constants.InvalidID, "", "", "", "", "") {}
		public Contact(int id) : this(id, "", "", "", "", "") { }
		public Contact(string firstName, string lastName) : this(Constants.InvalidID, firstName, lastName, "", "", "") { }
		public Contact(int id, string firstName, string lastName) : this(id, firstName, lastName, "", "", "") { }
		/// <summary>
		/// Going through the explicit IContact setters gives the initial names, address and company
		/// the same truncation as later updates.
		/// </summary>
		public Contact(int id, string firstName, string lastName, string middleName, string address, string company)
		{
			((IContact) this).ID = id;
			((IContact) this).FirstName = firstName;
			((IContact) this).LastName = lastName;
			((IContact) this).MiddleName = middleName;
			((IContact) this).Address = address;
			((IContact) this).CompanyName = company;
			((IContact) this).AccountId = Constants.InvalidID;
			((IContact) this).Friend = false;
			((IContact)this).PictureURL = String.Empty;
		}

		public override bool Equals(object o)
		{
			if (o == null) { return false; }
			if (this.GetType() != o.GetType()) { return false; }
			// The reference check comes after the null and type checks, so a contact equals
			// itself.
			if (this == o) { return true; }

			Contact oContact = (Contact)o;

			if (!id.Equals(oContact.id)) { return false; }

			if (!this.PIMType.Equals(oContact.PIMType)) { return false; }
			if (!contactType.Equals(oContact.contactType)) { return false; }
			
			if (!object.Equals(firstName, oContact.firstName)) { return false; }
			if (!object.Equals(lastName, oContact.lastName)) { return false; }
			if (!object.Equals(middleName, oContact.middleName)) { return false; }
			if (!object.Equals(address, oContact.address)) { return false; }
			if (!object.Equals(companyName, oContact.companyName)) { return false; }

			if (!object.Equals(defaultEmail, oContact.defaultEmail)) { return false; }
			if (!object.Equals(defaultPhone, oContact.defaultPhone)) { return false; }

			if (!object.Equals(accountId, oContact.accountId)) { return false; }
			if (!object.Equals(friend, oContact.friend)) { return false; }
			if (!object.Equals(pictureURL, oContact.pictureURL)) { return false; }

			// Only providers that are keys in this contact's table are checked; a provider default
			// held only by the other contact is not compared.
			foreach (PresenceProvider presenceProvider in defaultMessengers.Keys)
			{
				if (!object.Equals(defaultMessengers[presenceProvider], oContact.defaultMessengers[presenceProvider])) { return false; }
			}

			// The element arrays are compared as unordered collections in which counts matter, and
			// a null array equals an empty one.
			if (!ArrayEquals(emails, oContact.emails)) { return false; }
			if (!ArrayEquals(phones, oContact.phones)) { return false; }
			if (!ArrayEquals(messengers, oContact.messengers)) { return false; }

			return true;
		}
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Shared scratch flags marking which positions of the second array are already matched.
		/// The array is grown on demand and reused across calls.
		/// </summary>
		private static bool[] PositionMatchesArray = new bool[64];
		private static void ResizePositionMatchesArray(int newSize)
		{ PositionMatchesArray = new bool[newSize]; }
		/// <summary>
		/// Each element of the first array is matched to one unused equal element of the second.
		/// For example, {a,a,b} against {b,a,a}: the first a takes position 1, the second a skips
		/// it and takes 2, and b takes 0, giving true. {a,a,b} against {a,b,b} fails because the
		/// second a finds no unused match.
		/// </summary>
		private static bool ArrayEquals(object o1, object o2)
		{
			if (o1 == o2)
				return true;
			object[] oa1 = o1 as object[];
			object[] oa2 = o2 as object[];
			// A null array on one side equals an empty array on the other, but not a non-empty
			// one.
			if (o1 == null  &&  oa2 != null)
			{
				if (oa2.Length == 0)
					return true;
				else
					return false;
			}
			if (o2 == null  &&  oa1 != null)
			{
				if (oa1.Length == 0)
					return true;
				else
					return false;
			}
			if (oa1.Length != oa2.Length)
			{ return false; }
			// Grows the scratch array to twice the needed size; for example, a length of 70
			// against a capacity of 64 gives 140 slots. Only the first oa1.Length flags are
			// cleared and read.
			if(PositionMatchesArray.Length < oa1.Length)
				ResizePositionMatchesArray(oa1.Length*2);
					
			// Clean PositionMatchesArray
			for(int pos = 0; pos < oa1.Length; pos++)
				PositionMatchesArray[pos] = false;
			bool foundMatch = false;
			for (int outerPos = 0 ; outerPos < oa1.Length; outerPos++)
			{
				for (int innerPos = 0; innerPos < oa2.Length; innerPos++)
				{
					foundMatch = false;
					// This guarentees that if there are duplicate entries in both lists, they will constitute a match.
					if(!PositionMatchesArray[innerPos] && Object.Equals(oa1[outerPos], oa2[innerPos]))
					{
						PositionMatchesArray[innerPos] = true;
						foundMatch = true;
						break;
					}
				}
				if (!foundMatch)
				{ return false; }
			}
			return true;
		}
		/// <summary>
		/// Matches by reference, not Equals, and returns InvalidID (-1) when the object is absent,
		/// so callers test for &gt;= 0.
		/// </summary>
		private static int IndexOfReference(object[] array,object o)
		{
			for (int i = 0; i < array.Length; i++)
				if (array[i] == o) return i;
			return Constants.InvalidID;
		}
		/// <summary>
		/// added gets each new item with no Equals match in oldList, and removed gets each old item
		/// with no match in newList. A null list counts as empty, and order and duplicates are
		/// kept: for example, old {} and new {a,a} add a twice.
		/// </summary>
		private static void GetDifferences(object[] oldList, object[] newList,
			out ArrayList added, out ArrayList removed)
		{
			added = new ArrayList();
			bool found;
			if (newList != null)
			foreach (object newObject in newList)
			{
				found = false;
				if (oldList != null)
				foreach (object oldObject in oldList)
					if (newObject.Equals(oldObject))
					{ found = true; break; }
				if (!found) added.Add(newObject);
			}
			removed = new ArrayList();
			bool found2;
				// Find removed
			if (oldList != null)
			foreach (object oldObject in oldList)
			{
				found2 = false;
				if (newList != null)
				foreach (object newObject in newList)
				{
					// A null element in newList raises ArgumentNullException naming the index of
					// the first null.
					if (newObject == null) throw new ArgumentNullException("Item "+Array.IndexOf(newList,null)+" is null!");
					if (newObject.Equals(oldObject))
					{ found2 = true; break; }
				}
				if (!found2) removed.Add(oldObject);
			}
		}

		#region Events

		/// <summary>
		/// The add and remove accessors are Synchronized, so subscription changes lock on the
		/// instance. The setters pass this delegate to Events.RaiseAsync.
		/// </summary>
		private ContactChangedEventHandler ContactChangedEvent;
		public event ContactChangedEventHandler ContactChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ContactChangedEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ContactChangedEvent -= value;
			}
		}
		#endregion
		#region IContact
		internal int id = Constants.InvalidID;
		internal string pictureURL;
		string IContact.PictureURL
		{
			get
			{
				return pictureURL;
			}
			set
			{
				pictureURL = value;
			}
		}
		int IContact.ID
		{
			get{ return id; }	
			set{ id = value; }
		}
		internal PIMType PIMType;
		PIMType IContact.PIMType
		{
			get{ return PIMType; }
			set{ PIMType = value; }
		}
		internal ContactType contactType;
		ContactType IContact.ContactType
		{
			get{ return contactType; }
			set{ contactType = value; }
		}
		internal string firstName;
		string IContact.FirstName
		{
			get{ return firstName; }
			// For example, a 200-character first name keeps its first 127 characters, and null is
			// stored as whatever NotNull returns.
			set{ firstName = StringTools.NotNull(value).Substring(0,Math.Min(StringTools.NotNull(value).Length,127)); }
		}
		internal string lastName;
		string IContact.LastName
		{
			get{ return lastName; }
			set{ lastName = StringTools.NotNull(value).Substring(0,Math.Min(StringTools.NotNull(value).Length,127)); }
		}
		internal string middleName;
		string IContact.MiddleName
		{
			get{ return middleName; }
			set{ middleName = StringTools.NotNull(value).Substring(0,Math.Min(StringTools.NotNull(value).Length,127)); }
		}
		internal string foreignKey;
		string IContact.ForeignKey
		{
			// Only the getter goes through NotNull, so the raw value, null included, is stored and
			// serialized.
			get{ return StringTools.NotNull(foreignKey); }
			set{ foreignKey = value; }
		}
		internal string address;
		string IContact.Address
		{
			get{ return address; }
			// Address and company name are cut to 255 characters, not 127.
			set{ address = StringTools.NotNull(value).Substring(0,Math.Min(StringTools.NotNull(value).Length,255)); }
		}
		internal string companyName;
		string IContact.CompanyName
		{
			get{ return companyName; }
			set{ companyName = StringTools.NotNull(value).Substring(0,Math.Min(StringTools.NotNull(value).Length,255)); }
		}
		internal IPhone[] phones;
		IPhone[] IContact.Phones
		{
			// When no phones are stored, the getter returns a new empty array, so writing into it
			// does not change the contact.
			get{ return (phones == null)?(new Phone[]{}):phones; }
			set
			{
				// Null or empty input clears phones and the default, and the event reports every
				// old phone as removed.
				if (value == null || value.Length == 0)
				{
					Events.RaiseAsync(ContactChangedEvent, new object[]{ this, new ContactChangedEventArgs((IPhone[])null, this.phones) });
					phones = null;
					defaultPhone = null;
					return;
				}
				ArrayList removedPhones, addedPhones;
				// The differences are computed before the field is replaced, so they compare the
				// old array with the new one.
				GetDifferences(phones, value, out addedPhones, out removedPhones);
				Events.RaiseAsync(ContactChangedEvent, new object[]{ this, new ContactChangedEventArgs(
					addedPhones.ToArray(typeof(IPhone)) as IPhone[],  removedPhones.ToArray(typeof(IPhone)) as IPhone[]
					) });
				phones = value;
				// The default stays if an Equals-equal phone exists in the new array, and it is
				// moved to that new instance; otherwise it becomes the first phone. For example,
				// if the default equals value[2], then defaultPhone becomes value[2].
				int oldDefaultIndex = (defaultPhone == null) ? -1 : Array.IndexOf(phones, defaultPhone);
				defaultPhone = (oldDefaultIndex < 0) ? phones[0] : phones[oldDefaultIndex];
			}
		}
		internal IEmail[] emails;
		IEmail[] IContact.Emails
		{
			get{ return (emails == null)?(new Email[]{}):emails; }
			set
			{
				if (value == null || value.Length == 0)
				{
					Events.RaiseAsync(ContactChangedEvent, new object[]{ this, new ContactChangedEventArgs((IEmail[])null, this.emails) });
					emails = null;
					defaultEmail = null;
					return;
				}
				// Unlike phones, a default email missing from the new array is kept by putting it
				// first. For example, default d and new {x,y} give emails {d,x,y}.
				IEmail[] oldEmails = emails;
				emails = value;

				if (defaultEmail != null)
				{
					int oldDefaultIndex = Array.IndexOf(emails, defaultEmail);
					if (oldDefaultIndex < 0)
					{
						IEmail[] newEmails = new Email[emails.Length+1];
						Array.Copy(emails, 0, newEmails, 1, emails.Length);
						newEmails[0] = defaultEmail;
						emails = newEmails;
					}
					else
						defaultEmail = emails[oldDefaultIndex];
				}
				else
					defaultEmail = emails[0];
				ArrayList addedEmails, removedEmails;
				// The differences are computed after d is put first, so d is never reported as
				// removed.
				GetDifferences(oldEmails, emails, out addedEmails,out removedEmails);
				Events.RaiseAsync(ContactChangedEvent, new object[]{ this, new  ContactChangedEventArgs 
					(
						addedEmails.ToArray(typeof(IEmail)) as IEmail[], removedEmails.ToArray(typeof(IEmail)) as IEmail[]
					) });
			}
		}
		internal IPresenceContact[] messengers;
		IPresenceContact[] IContact.Messengers
		{
			get{ return (messengers == null)?(new IPresenceContact[]{}):messengers; }
			set
			{
				if (value == null || value.Length == 0)
				{
					Events.RaiseAsync(ContactChangedEvent, new object[]{ this, new ContactChangedEventArgs(
						(IPresenceContact[])null, this.messengers)
						});
					messengers = null;
					defaultMessengers = new Hashtable();
					return;
				}

				// The event is raised before the swap. A provider's default survives only if that
				// same instance is in the new array; other providers drop out and
				// GetDefaultMessenger chooses again later.
				ArrayList removedMessengers, addedMessengers;
				GetDifferences(messengers, value, out addedMessengers,out removedMessengers);
				Events.RaiseAsync(ContactChangedEvent, new object[]{ this, new ContactChangedEventArgs(
						addedMessengers.ToArray(typeof(IPresenceContact)) as IPresenceContact[],removedMessengers.ToArray(typeof(IPresenceContact)) as IPresenceContact[]
					) });
				messengers = value;
				Hashtable newDefaultMessengers = new Hashtable();
				// Entries that are not IPresenceContact are dropped from the rebuilt table.
				foreach (PresenceProvider presenceProvider in defaultMessengers.Keys)
				{
					if (defaultMessengers[presenceProvider] is IPresenceContact)
					{
						IPresenceContact defaultGuy = defaultMessengers[presenceProvider] as IPresenceContact;
						int oldIndex = IndexOfReference(messengers, defaultGuy);
						if (oldIndex >= 0)
							newDefaultMessengers[presenceProvider] = messengers[oldIndex];
					}
				}
				defaultMessengers = newDefaultMessengers;
			}
		}
		internal IPhone defaultPhone;
		IPhone IContact.DefaultPhone
		{
			get{ return defaultPhone; }
			set
			{
				// Null selects the first phone, or null when there are none. A non-null value must
				// be the same instance as one of the stored phones, otherwise ApplicationException
				// is thrown.
				if (value == null)
				{
					if (phones != null)
						defaultPhone = phones[0];
					else
						defaultPhone = null;
				}
				else
				{
					if (phones != null)
					{
						int oldDefaultIndex = IndexOfReference(phones, value);
						if (oldDefaultIndex >= 0)
						{
							defaultPhone = value;
							return;
						}
					}
					throw new ApplicationException("Cannot set default phone to a phone that is not part of the contact's phone numbers.");
				}
			}
		}

		internal IEmail defaultEmail;
		IEmail IContact.DefaultEmail
		{
			get{ return defaultEmail; }
			set
			{
				// Emails follow the same rules as DefaultPhone: null picks the first email, and
				// any other value must be one of the stored instances.
				if (value == null)
				{
					if (emails != null)
						defaultEmail = emails[0];
					else
						defaultEmail = null;
				}
				else
				{
					if (emails != null)
					{
						int oldDefaultIndex = IndexOfReference(emails, value);
						if (oldDefaultIndex >= 0)
						{
							defaultEmail = value;
							return;
						}
					}
					throw new ApplicationException("Cannot set default email to an email that is not part of the contact's emails.");
				}
			}
		}
		internal Hashtable defaultMessengers = new Hashtable();
		/// <summary>
		/// Chooses the default lazily and caches the first messenger whose provider matches. When
		/// none matches, null is returned and nothing is cached, so the next call scans again.
		/// </summary>
		IPresenceContact IContact.GetDefaultMessenger(PresenceProvider presenceProvider)
		{
			if (!defaultMessengers.ContainsKey(presenceProvider))
			{
				if (messengers == null)
					return null;
				foreach (IPresenceContact oMessenger in messengers)
				{
					if (oMessenger.PresenceProvider == presenceProvider)
					{ defaultMessengers[presenceProvider] = oMessenger; break; }
				}
			}
			return defaultMessengers[presenceProvider] as IPresenceContact;
		}
		void IContact.SetDefaultMessenger(IPresenceContact presenceContact)
		{
			// Null is ignored. Any other value must be one of the stored instances, and it
			// replaces the current default for its own provider.
			if (presenceContact == null) return;
			if (messengers != null)
			{
				int oldDefaultIndex = IndexOfReference(messengers, presenceContact);
				if (oldDefaultIndex >= 0)
				{
					defaultMessengers[presenceContact.PresenceProvider] = presenceContact;
					return;
				}
			}
			throw new ApplicationException("Cannot set default messenger to a messenger that is not part of the contact's messengers.");
		}
		internal int accountId;
		int IContact.AccountId
		{
			get{ return accountId; }
			set{ accountId = value; }
		}
		internal bool friend;
		bool IContact.Friend
		{
			get{ return friend; }
			set{ friend = value; }
		}
		#endregion
		#region ICloneable, ISerializable
		/// <summary>
		/// Fields are copied directly onto a new Contact, so no setter truncation or change event
		/// runs, and ContactChanged handlers are not carried over. Each element must implement
		/// ICloneable, and each default is pointed at the clone of the element it referenced.
		/// </summary>
		object ICloneable.Clone()
		{
			Contact clone = new Contact();
			clone.firstName = firstName;
			clone.lastName = lastName;
			clone.middleName = middleName;
			clone.id = this.id;
			clone.PIMType = this.PIMType;
			clone.contactType = contactType;
			clone.address = address;
			clone.companyName = companyName;
			clone.foreignKey = foreignKey;
			clone.accountId = accountId;
			clone.friend = friend;
			clone.pictureURL = pictureURL;
			if (phones != null)
			{
				clone.phones = new IPhone[phones.Length];
				for (int counter = 0; counter < phones.Length; counter++)
				{
					clone.phones[counter] = ((ICloneable)phones[counter]).Clone() as IPhone;
					if (phones[counter] == defaultPhone) clone.defaultPhone = clone.phones[counter];
				}
			}
			if (emails != null)
			{
				clone.emails = new IEmail[emails.Length];
				for (int counter = 0; counter < emails.Length; counter++)
				{
					clone.emails[counter] = ((ICloneable)emails[counter]).Clone() as IEmail;
					if (emails[counter] == defaultEmail) clone.defaultEmail = clone.emails[counter];
				}
			}
			if (messengers != null)
			{
				clone.messengers = new IPresenceContact[messengers.Length];
				for (int counter = 0; counter < messengers.Length; counter++)
				{
					clone.messengers[counter] = ((ICloneable)messengers[counter]).Clone() as IPresenceContact;
					// The element is compared by reference with the default for its own provider;
					// providers without an entry give null and are skipped.
					if (messengers[counter] == (defaultMessengers[messengers[counter].PresenceProvider] as IPresenceContact))
					{
						clone.defaultMessengers[clone.messengers[counter].PresenceProvider] = 
							clone.messengers[counter];
					}
				}
			}
			return clone;
		}
		/// <summary>
		/// These key names must match the deserialization constructor exactly; renaming one on only
		/// one side breaks the round trip.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("id", id);
			info.AddValue("PIMType", PIMType);
			info.AddValue("contactType", contactType);
			info.AddValue("firstName", firstName);
			info.AddValue("middleName", middleName);
			info.AddValue("lastName", lastName);
			info.AddValue("address", address);
			info.AddValue("companyName", companyName);
			info.AddValue("phones", phones);
			info.AddValue("emails", emails);
			info.AddValue("messengers", messengers);
			info.AddValue("defaultPhone", defaultPhone);
			info.AddValue("defaultMessengers", defaultMessengers);
			info.AddValue("defaultEmail", defaultEmail);
			info.AddValue("foreignKey", foreignKey);
			info.AddValue("accountId", accountId);
			info.AddValue("friend", friend);
			info.AddValue("pictureURL", pictureURL);
		}
		#endregion
	}
	#endregion
}
