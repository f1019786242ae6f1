/*
 * Turns a contact into a text query for the search engine. The constructor stores the contact and
 * a list of field codes; each read of SearchString walks that list in order and, for every code it
 * knows, appends quoted terms from the matching contact fields, separated by single spaces.
 * AppendString does the quoting, escapes a leading plus or minus, and either splits on hyphens for
 * names and company or strips them for numbers, addresses and logins. Phone, e-mail and messenger
 * codes choose entries by the contact's type and each entry's type, dividing them between the
 * plain and Personal codes.
 */
using System;
using SyriFen.Contacts;
using SyriFen.Search.Engine;
using SyriFen.Search.KMSearch;

namespace SyriFen.Search.KMSearch {
	/// <summary>
	/// Search filter
	/// </summary>
	public class SearchFilter : ISearchFilter {
		/// <summary>
		/// Field codes in query order; the caller's array is kept, not copied, so later changes to
		/// it show up in the next SearchString read.
		/// </summary>
		private readonly uint[] inclusionList;
		/// <summary>
		/// Read afresh on every SearchString access, so edits to the contact change the next query.
		/// </summary>
		private readonly IContact contact;

		/// <summary>
		/// Null or empty input adds nothing, and a space is written only between terms, never
		/// before the first.
		/// </summary>
		private static void AppendString(System.Text.StringBuilder searchStringBuilder, string s, HyphensOptions option) {
			if (s != null) {
				// Convert +5 to "\+5"
				// this is so it doesn't get parsed as a field indicator
				if (s.StartsWith("+") || s.StartsWith("-"))
					s = @"\" + s;

				// Don't try to search for it if it has zero length
				if (s.Length > 0) {
					// Add a space only if the searchStringBuilder is not zero length
					if (searchStringBuilder.Length > 0)
						searchStringBuilder.Append(" ");

					switch (option) {
						case HyphensOptions.Split: {
							// Smith-Jones becomes "Smith" "Jones"; empty pieces from doubled or
							// trailing hyphens are dropped.
							string[] parts = s.Split(new char[] {'-'}, System.StringSplitOptions.RemoveEmptyEntries);
							for (int i=0;i<parts.Length;i++) {
								if (i > 0) searchStringBuilder.Append(" ");
								searchStringBuilder.Append("\"");
								searchStringBuilder.Append(parts[i]);
								searchStringBuilder.Append("\"");
							}
						}
						break;
						case HyphensOptions.Remove: {
							// Hyphens are deleted to form one term: 555-0100 becomes "5550100".
							string t = s.Replace("-", String.Empty);
							searchStringBuilder.Append("\"");
							searchStringBuilder.Append(t);
							searchStringBuilder.Append("\"");
						}
						break;
						default:
							searchStringBuilder.Append("\"");
							searchStringBuilder.Append(s);
							searchStringBuilder.Append("\"");
							break;
					}
				}
			}
		}

		public SearchFilter(IContact c, uint[] fields_to_include) {
			this.contact  = c;
			inclusionList = fields_to_include;
		}

		public uint[] InclusionRules {
			get {
				return inclusionList;
			}
		}

		/// <summary>
		/// String the query parser is going to parse.
		/// </summary>
		public string SearchString {
			get {
				System.Text.StringBuilder searchStringBuilder = new System.Text.StringBuilder();
				// Codes are handled in list order; unknown codes add nothing and a repeated code
				// adds its terms again.
				for (int i = 0; i < inclusionList.Length; i++) {
					switch (inclusionList[i]) {
						case (uint)ContactSearchableFields.FirstName:
							SearchFilter.AppendString(searchStringBuilder, contact.FirstName, HyphensOptions.Split);
							break;

						case (uint)ContactSearchableFields.LastName:
							SearchFilter.AppendString(searchStringBuilder, contact.LastName, HyphensOptions.Split);
							break;

						case (uint)ContactSearchableFields.FirstNameLastName:
							// Added only when both names are non-empty, quoted as given with no
							// hyphen handling or sign escaping: Ann and Lee give "Ann Lee".
							if (contact.FirstName != null && contact.FirstName.Length > 0 && contact.LastName != null && contact.LastName.Length > 0) {
								if (searchStringBuilder.Length > 0)
									searchStringBuilder.Append(" ");

								searchStringBuilder.Append("\"");
								searchStringBuilder.Append(contact.FirstName);
								searchStringBuilder.Append(" ");
								searchStringBuilder.Append(contact.LastName);
								searchStringBuilder.Append("\"");
							}
							break;

						case (uint)ContactSearchableFields.LastNameFirstName:
							// Same condition, reversed with a comma: "Lee, Ann".
							if (contact.FirstName != null && contact.FirstName.Length > 0 && contact.LastName != null && contact.LastName.Length > 0) {
								if (searchStringBuilder.Length > 0)
									searchStringBuilder.Append(" ");

								searchStringBuilder.Append("\"");
								searchStringBuilder.Append(contact.LastName);
								searchStringBuilder.Append(", ");
								searchStringBuilder.Append(contact.FirstName);
								searchStringBuilder.Append("\"");
							}
							break;

						case (uint)ContactSearchableFields.CompanyName:
							SearchFilter.AppendString(searchStringBuilder, contact.CompanyName, HyphensOptions.Split);
							break;

						// A person contact adds nothing under this code.
						case (uint)ContactSearchableFields.PhoneNumber:
							// For non-person contacts only home and business phones are used here;
							// PersonalPhoneNumber adds the rest.
							if (contact.Phones != null && contact.Phones.Length > 0)
								foreach (IPhone p in contact.Phones)
									if (contact.ContactType != ContactType.Person)
										if (p.ContactType == ContactType.Home || p.ContactType == ContactType.Business)
											SearchFilter.AppendString(searchStringBuilder, p.Number, HyphensOptions.Remove);

							break;

						// For non-person contacts this code also takes Home or Business MSN and
						// AIM logins below; person contacts add nothing here.
						case (uint)ContactSearchableFields.EmailAddress:
							if (contact.Emails != null && contact.Emails.Length > 0)
								foreach (IEmail p in contact.Emails)
									if (contact.ContactType != ContactType.Person)
										if (p.ContactType == ContactType.Home || p.ContactType == ContactType.Business)
											SearchFilter.AppendString(searchStringBuilder, p.Email, HyphensOptions.Remove);

							if (contact.Messengers != null && contact.Messengers.Length > 0)
								foreach (IPresenceContact m in contact.Messengers)
									if (contact.ContactType != ContactType.Person)
										if (m.ContactType == ContactType.Home || m.ContactType == ContactType.Business)
											if (m.PresenceProvider == PresenceProvider.MSN || m.PresenceProvider == PresenceProvider.AIM)
												SearchFilter.AppendString(searchStringBuilder, m.LoginName, HyphensOptions.Remove);
							break;

						case (uint)ContactSearchableFields.PersonalEmailAddress:
							// Person contacts give all e-mails; other contacts only their Other
							// and Custom ones, which complements EmailAddress.
							if (contact.Emails != null && contact.Emails.Length > 0)
								foreach (IEmail e in contact.Emails)
									if (contact.ContactType == ContactType.Person || e.ContactType == ContactType.Other || e.ContactType == ContactType.Custom)
										SearchFilter.AppendString(searchStringBuilder, e.Email, HyphensOptions.Remove);

							break;

						case (uint)ContactSearchableFields.PersonalPhoneNumber:
							// Person contacts give every phone; others only Other and Custom ones,
							// which PhoneNumber does not take.
							if (contact.Phones != null && contact.Phones.Length > 0)
								foreach (IPhone p in contact.Phones)
									if (contact.ContactType == ContactType.Person || p.ContactType == ContactType.Other || p.ContactType == ContactType.Custom)
										SearchFilter.AppendString(searchStringBuilder, p.Number, HyphensOptions.Remove);

							break;

						// Non-person contacts qualify only with messenger entries typed Other, and
						// for any contact only MSN or AIM logins are used.
						case (uint)ContactSearchableFields.MSNID:
							// Put the IM addresses (MSN, AIM) into the search query
							if (contact.Messengers != null && contact.Messengers.Length > 0)
								foreach (IPresenceContact m in contact.Messengers)
									if (contact.ContactType == ContactType.Person || m.ContactType == ContactType.Other)
										if (m.PresenceProvider == PresenceProvider.MSN || m.PresenceProvider == PresenceProvider.AIM)
											SearchFilter.AppendString(searchStringBuilder, m.LoginName, HyphensOptions.Remove);
							break;
					}
				}

				// Empty when no listed field had a usable value.
				return searchStringBuilder.ToString();
			}
		}

		public bool Ascending {
			get { return false; }
		}

		public bool IsInternalNumber {
			get { return false; }
		}

		public bool AssociateResults {
			get { return true; }
		}
		
		public object SearchItem {
			get {
				// The contact object given to the constructor, returned as is.
				return contact;
			}
		}
		
		public SearchType SearchType {
			get {
				return SearchType.Text;
			}
		}
	}
}
