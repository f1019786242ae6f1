/*
 * Sorts an imported contact in a ContactMatchSet into bound, matching an existing contact, or no
 * match. IsBound looks the imported foreign key up in ForeignKeys and checks its list for the
 * imported PIMType. Failing that, the trimmed, lowercased last name is looked up in Existing, and
 * CompareFirstName tests each candidate found there. DetermineMatch only sets the status of the
 * set it is given and stops at the first name match. GetMatches leaves its argument alone and
 * returns a new set holding every existing contact whose first name matches.
 */
using System;
using System.Collections;
using System.Globalization;
using SyriFen.Library;
using SyriFen.Contacts;

namespace SyriFen.YA3.ContactImportCheckerService {
	public class ContactComparer {
	
		protected ContactComparer() {
		}

		public static void DetermineMatch(ContactMatchSet matches) {
			if(IsBound(matches)) {
				matches.StatusValue = ContactMatchSet.Status.Bound;
			} else {
				matches.StatusValue = ContactMatchSet.Status.NoMatch;

				// evaluate last name
				string importLastName = matches.Imported.LastName.Trim().ToLower();
				
				// Name matching runs only for imported contacts without a foreign key, so a
				// contact with a key that is not bound stays NoMatch here.
				if(matches.Imported.ForeignKey.Length == 0 && importLastName.Length > 0 && matches.Existing.ContainsKey(importLastName) == true) { // last name matches
					foreach(IContact existingContact in (ArrayList) matches.Existing[importLastName]) {
						if(CompareFirstName(matches.Imported.FirstName, existingContact.FirstName) == true) {
						matches.StatusValue = ContactMatchSet.Status.MatchesExisting;
							return;
						}
					}
				}
			}
		}

		public static ContactMatchSet GetMatches(ContactMatchSet matches) {
			// The new set starts with an empty list and gets existing contacts only when the last
			// name is found in Existing.
			ContactMatchSet set = new ContactMatchSet(matches.DestinationGroup, matches.Imported, new ArrayList());

			if(IsBound(matches) == true) {
				set.StatusValue = ContactMatchSet.Status.Bound;
			} else { // either existing or no match
				// evaluate last name
				string last = matches.Imported.LastName.Trim().ToLower();
				// prepare contact names
				string name = null;
				// Unlike DetermineMatch, this does not skip contacts that have a foreign key, so a
				// keyed but unbound contact can still match by name.
				if(last.Length > 0 && matches.Existing.ContainsKey(last) == true) { // last name matches
					ArrayList contactSet = (ArrayList) matches.Existing[last];
					ArrayList existing = new ArrayList();
					// Each item here comes from the Existing list, not from the import.
					foreach(IContact imported in contactSet) {
						name = imported.FirstName;
						if(CompareFirstName(matches.Imported.FirstName, name) == true) {
							existing.Add(imported);
							continue;
						}
					}
					set.SetExistingContacts(existing);
				}
				set.StatusValue = (set.Existing.Count > 0 ? ContactMatchSet.Status.MatchesExisting : ContactMatchSet.Status.NoMatch);
			}

			return set;
		}

		protected static bool IsBound(ContactMatchSet matches) {
			if(matches.Imported.ForeignKey.Length > 0 && matches.ForeignKeys.ContainsKey(matches.Imported.ForeignKey) == true) {
				// A matching foreign key is bound only if the imported PIMType is in its list; the
				// same key under another PIMType is not.
				foreach(PIMType type in (ArrayList) matches.ForeignKeys[matches.Imported.ForeignKey]) {
					if(type == matches.Imported.PIMType) {
						return true;
					}
				}
			} 
			return false;
		}

		// compares first names using type ignoring culture sensitivity on passed strings
		protected static bool CompareFirstName(string importName, string existingName) {
			// clean up string
			importName = importName.Trim();
			existingName = existingName.Trim();
			// empty string should not match
			if(importName.Length == 0 || existingName.Length == 0) {
				// Blank names never match, so a contact with no first name never matches by name.
				return false;
			}
			// select the shorter name - this will evaluate abreviations as a match
			string shortName = importName.Length < existingName.Length ? importName : existingName;

			// check for a 1 character name (common typo)
			// check for a 2 character first name with leading character and '.' (common abreviation)
			if(shortName.Length == 1 || importName.Length == 2 && importName[1] == '.' || existingName.Length == 2 && existingName[1] == '.') {
				// A one-character name, or a two-character name ending in '.' on either side,
				// compares first letters only, ignoring case: "J." against "John" matches.
				return MatchOnFirstInitial(importName, existingName);
			} else { 
				// Otherwise the prefix as long as the shorter name is compared, ignoring case:
				// "Rob" against "Robert" compares "Rob" with "Rob" and matches; "Rob" against
				// "Ron" does not.
				return MatchOnShortName(importName, existingName, shortName.Length);
			}
		}

		protected static bool MatchOnFullName(string importName, string existingName) {
			return String.Compare(importName, existingName, true, CultureInfo.InvariantCulture) == 0;
		}
		protected static bool MatchOnFirstInitial(string importName, string existingName) {
			return String.Compare(importName.Substring(0, 1), existingName.Substring(0, 1), true, CultureInfo.InvariantCulture) == 0;
		}
		protected static bool MatchOnShortName(string importName, string existingName, int length) {
			// The length is that of the shorter trimmed name, so the substring fits both strings.
			return String.Compare(importName.Substring(0, length), existingName.Substring(0, length), true, CultureInfo.InvariantCulture) == 0;
		}

	}
}
