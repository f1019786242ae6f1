using System;
using SyriFen.Contacts;

namespace SyriFen.Search.PIMSearch {
	/// <summary>
	/// Synchronizes source contact to destination contact
	/// </summary>
	internal class ContactSynchronizer {
		/// <summary>
		/// Make a deep clone of an array
		/// </summary>
		private static Array CloneElements(Array array) {
			// Clone copies the array, and each ICloneable element is then cloned too so target and
			// source share no mutable entries.
			array = (Array) array.Clone();
			for (int i = 0; i < array.Length; ++i) {
				object o = array.GetValue(i);
				ICloneable clonable = o as ICloneable;
				array.SetValue(clonable != null ? clonable.Clone() : o, i);
			}
			return array;
		}

		/// <summary>
		/// Set all of the attrubutes of "target" to equal all of the attributes in "source"
		/// </summary>
		public static void SyncContact(IContact target, IContact source) {
			// The target is always a person, whatever the type of the source.
			target.ContactType		= ContactType.Person;
			target.PIMType			= source.PIMType;
			target.ForeignKey		= source.ForeignKey;
			target.CompanyName		= source.CompanyName;
			target.Address			= source.Address;
			target.FirstName		= source.FirstName;
			target.MiddleName		= source.MiddleName;
			target.LastName			= source.LastName;
			// CloneElements throws on a null array, so the source lists must not be null.
			target.Emails			= (IEmail[]) CloneElements(source.Emails);
			target.Phones			= (IPhone[]) CloneElements(source.Phones);
			target.Messengers		= (IPresenceContact[]) CloneElements(source.Messengers);
		}
	}
}
