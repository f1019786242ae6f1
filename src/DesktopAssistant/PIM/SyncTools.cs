using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Resources;
using SyriFen.BootStrapper;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Contacts;
using SyriFen.PIM;
using SyriFen.PIM.OutlookEx;

namespace SyriFen.DesktopAssistant.PIM {
	[Developmental]
	public class SyncTools {

		/// <summary>
		/// Strategy for Merge. Compare matches entries by label, ignoring case. Create and Update
		/// copy source fields and mark the entry PIM. Keep is true for non-PIM local entries,
		/// which are kept untouched.
		/// </summary>
		private interface IMerger : IComparer {

			object Create(object b);
			void Update(object a, object b);
			bool Keep(object a);
		}

		private class EmailMerger : IMerger {

			public int Compare(object x, object y) {
				IEmail xx = (IEmail)x, yy = (IEmail)y;
				return String.Compare(xx.Label, yy.Label, true);
			}

			public object Create(object b) {
				IEmail a = new Email();

				IEmail bb = (IEmail)b;

				Update(a, bb);

				return a;
			}

			public void Update(object a, object b) {
				IEmail aa = (IEmail)a, bb = (IEmail)b;

				aa.ContactType = ContactType.PIM;

				aa.Label = bb.Label;
				aa.Email = bb.Email;
			}

			public bool Keep(object a) {
				IEmail aa = (IEmail)a;

				return !(aa.ContactType == ContactType.PIM);
			}

		}

		/// <summary>
		/// Phones match by label, and source numbers go through EditOutlookNumber.
		/// </summary>
		private class PhoneMerger : IMerger {
			private static Regex editOutlookNumberRegex;
			
			public int Compare(object x, object y) {
				IPhone xx = (IPhone)x, yy = (IPhone)y;
				return String.Compare(xx.Label, yy.Label, true);
			}

			public object Create(object b) {
				IPhone a = new Phone();

				IPhone bb = (IPhone)b;

				Update(a, bb);

				return a;
			}

			public void Update(object a, object b) {
				IPhone aa = (IPhone)a, bb = (IPhone)b;

				aa.ContactType = ContactType.PIM;

				aa.AccountCodes = bb.AccountCodes;
				aa.Label = bb.Label;
				aa.Number = EditOutlookNumber(bb.Number);
			}

			public bool Keep(object a) {
				IPhone aa = (IPhone)a;

				return !(aa.ContactType == ContactType.PIM);
			}

			/// <summary>
			/// Built on first use and then cached in the static field.
			/// </summary>
			private static Regex EditOutlookNumberRegex {
				get {
					if (editOutlookNumberRegex == null) {
						string pattern = @"
							^
							(
								(
									(?<subscriberNumber>
										[-.0-9 ()]*
										[0-9]
									)
									(\ )
								)
								|
								(
									(?<subscriberNumber>
										\+
										[-.0-9 ]*
										[0-9]
									)
									(\ \ )
								)
								|
								(
									(?<subscriberNumber>
										\+
										\d+
										(\ ?)
										\(
											\d+
										\)
										(\ ?)
										[-.0-9]*
										[0-9]									)
									(\ )
								)
							)
							(?! [0-9 ] )
							(?<suffix> .+ )
							$
							";
						editOutlookNumberRegex = new Regex(pattern, RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
					}
					return editOutlookNumberRegex;
				}
			}

			/// <summary>
			/// Input that doesn't match, such as a bare number with no trailing text, is returned
			/// unchanged. Otherwise the separating spaces are dropped: "555-0100 (Home)" becomes
			/// "555-0100(Home)".
			/// </summary>
			private static string EditOutlookNumber(string number) {
				Match match = EditOutlookNumberRegex.Match(number);
				if (!match.Success) {
					return number;
				} else {
					return match.Groups["subscriberNumber"].Captures[0].Value + match.Groups["suffix"].Captures[0].Value;
				}
			}
		}

		/// <summary>
		/// Messengers match by label. An empty source label becomes the localized "imaddress" text.
		/// </summary>
		private class MessengerMerger : IMerger {

			public object Create(object b) {
				IPresenceContact a = new PresenceContactBase();

				IPresenceContact bb = (IPresenceContact)b;

				Update(a, bb);

				return a;
			}


			public void Update(object a, object b) {
				IPresenceContact aa = (IPresenceContact)a, bb = (IPresenceContact)b;

				aa.ContactType = ContactType.PIM;

				aa.DisplayName = bb.DisplayName;
				aa.Label = bb.Label;
				if (aa.Label.Length<1) {
					//there is no Lable, default to im address
					aa.Label = PimResources.GetString("imaddress");
				}
				aa.LoginName = bb.LoginName;
				aa.PresenceProvider = bb.PresenceProvider;
			}

			public bool Keep(object a) {
				IPresenceContact aa = (IPresenceContact)a;
				return !(aa.ContactType == ContactType.PIM);
			}

			public int Compare(object x, object y) {
				IPresenceContact xx = (IPresenceContact)x, yy = (IPresenceContact)y;
				return String.Compare(xx.Label, yy.Label, true);
			}

		}



		/// <summary>
		/// Unlinks the contact from its mail program and marks it and all its details Personal.
		/// Later merges then keep those details (Keep is true).
		/// </summary>
		public static void MakeContactPersonal(IContact contact) {
			contact.ContactType = ContactType.Personal;
			contact.PIMType = PIMType.Unspecified;
			contact.ForeignKey = String.Empty;

			foreach (IEmail email in contact.Emails) {
				email.ContactType = ContactType.Personal;
			}

			foreach (IPhone phone in contact.Phones) {
				phone.ContactType = ContactType.Personal;
			}

			foreach (IPresenceContact presenceContact in contact.Messengers) {
				presenceContact.ContactType = ContactType.Personal;
			}
		}



		#region Synchronization

		/// <summary>
		/// Sort-merge by label. Local dst entries: Cell (private), Home and Work. Source src
		/// entries: Other and Work. Result: Cell kept, Home dropped, Other created, Work updated.
		/// Duplicate labels pair off one to one. def is cleared if its entry is dropped, and altdef
		/// is remapped to the entry made from it.
		/// </summary>
		private static Array Merge(Array dstList, Array srcList, IMerger merger, ref object def, ref object altdef) {
			// Sorting works on copies, so the callers' arrays keep their order.
			dstList = (Array)dstList.Clone();
			srcList = (Array)srcList.Clone();

			Array.Sort(dstList, merger);
			Array.Sort(srcList, merger);


			ArrayList list = new ArrayList();
			int dstCur = 0, srcCur = 0;
			while (dstCur<dstList.Length && srcCur<srcList.Length) {
				object ad = dstList.GetValue(dstCur), bd = srcList.GetValue(srcCur);

				if (merger.Keep(ad)) {
					list.Add(ad);
					dstCur++;
				} else {
					int c = merger.Compare(ad, bd);

					if (c<0) {
						if (def == ad) {
							def = null;
						}
						dstCur++;
					} else {
						if (c>0) {
							ad = merger.Create(bd);
						} else {
							merger.Update(ad, bd);
							dstCur++;
						}

						if (altdef == bd) {
							altdef = ad;
						}

						list.Add(ad);
						srcCur++;
					}
				}
			}
			while (dstCur<dstList.Length) {
				object ad = dstList.GetValue(dstCur++);

				if (merger.Keep(ad)) {
					list.Add(ad);
				} else {
					if (def == ad) {
						def = null;
					}
				}
			}

			while (srcCur<srcList.Length) {
				object bd = srcList.GetValue(srcCur++), ad = merger.Create(bd);

				if (altdef == bd) {
					altdef = ad;
				}

				list.Add(ad);
			}

			bool containsAltdef = false;
			//if the original default record is not included in list, set altdef to null
			foreach (object doo in list) {
				if (doo == altdef) {
					containsAltdef = true;
					break;
				}
				
			}
			if (!containsAltdef) { //if the array doesnt contain the original default, set altdef to null
				altdef = null;
			}
			// Typed like dst so that callers can cast the result to IEmail[], IPhone[] or
			// IPresenceContact[].
			return list.ToArray(dstList.GetType().GetElementType());
		}

		/// <summary>
		/// The target's default is kept if it survived the merge. Otherwise the entry made from the
		/// source default becomes the default.
		/// </summary>
		public static void SyncContactEMail(IContact target, IContact source) {
			object targetEmail = target.DefaultEmail, sourceEmail = source.DefaultEmail;

			Array email = Merge(target.Emails, source.Emails, new EmailMerger(), ref targetEmail, ref sourceEmail);

			target.Emails = null;
			target.Emails = (IEmail[])email;
			if (targetEmail != null) {
				target.DefaultEmail = (IEmail)targetEmail;
			} else if (sourceEmail != null) {
				target.DefaultEmail = (IEmail)sourceEmail;
			}
		}

		public static void SyncContactPhone(IContact target, IContact source) {
			object targetPhone = target.DefaultPhone, sourcePhone = source.DefaultPhone;

			Array phone = Merge(target.Phones, source.Phones, new PhoneMerger(), ref targetPhone, ref sourcePhone);

			target.Phones = null;
			target.Phones = (IPhone[])phone;
			if (targetPhone != null) {
				target.DefaultPhone = (IPhone)targetPhone;
			} else if (sourcePhone != null) {
				target.DefaultPhone = (IPhone)sourcePhone;
			}
		}

		public static void SyncContactMessengers(IContact target, IContact source) {
			object targetMessenger = target.GetDefaultMessenger(PresenceProvider.Unknown);
			object sourceMessenger = source.GetDefaultMessenger(PresenceProvider.Unknown);

			Array messenger = Merge(target.Messengers, source.Messengers, new MessengerMerger(), ref targetMessenger, ref sourceMessenger);

			// The Skype and Msn defaults are taken before the list is replaced. They are set again
			// only if the same object survived the merge, after the overall default.
			IPresenceContact firstSkype = target.GetDefaultMessenger(PresenceProvider.Skype);
			IPresenceContact firstMsn = target.GetDefaultMessenger(PresenceProvider.MSN);
			target.Messengers = null;
			target.Messengers = (IPresenceContact[])messenger;
			if (targetMessenger != null) {
				target.SetDefaultMessenger((IPresenceContact)targetMessenger);
			} else if (sourceMessenger != null) {
				target.SetDefaultMessenger((IPresenceContact)sourceMessenger);
			}

			//set first record per messenger
			foreach (IPresenceContact presenceContact in target.Messengers) {
				if (presenceContact == firstSkype) {
					target.SetDefaultMessenger(firstSkype);
				} else if (presenceContact == firstMsn) {
					target.SetDefaultMessenger(firstMsn);
				}
			}
		}

		/// <summary>
		/// Marks the target PIM and links it to the source item. The source's first, middle and
		/// last names must not be null; CompanyName may be null.
		/// </summary>
		public static void SyncContactInfo(IContact target, IContact source) {
			target.ContactType = ContactType.PIM;

			target.PIMType = source.PIMType;
			target.ForeignKey = source.ForeignKey;

			target.CompanyName = source.CompanyName != null ? source.CompanyName.Trim() : String.Empty;
			target.Address = source.Address;

			target.FirstName = source.FirstName.Trim();
			target.MiddleName = source.MiddleName.Trim();
			target.LastName = source.LastName.Trim();

			if ( ( target.FirstName.Length+target.MiddleName.Length+target.LastName.Length )==0 ) {
				// No name fields are present; therefore 
				// we will propagate the value of the guaranteed, yet potentially blank, 
				// IItem.Name, as name component fields.
				IAddressBookItem addressBookItem = source as IAddressBookItem;
				if ( (addressBookItem!=null) && (addressBookItem.Name!=null) 
					&& (addressBookItem.Name.Length>0) ) {

					ArrayList nameParse = StringTools.ParseNameToFirstMiddleLast(addressBookItem.Name);
					target.FirstName = (string)nameParse[0];
					target.MiddleName = (string)nameParse[1];
					target.LastName = (string)nameParse[2];

				} else {

					// If we come here, we are not able to discern a name for this contact.
					// As a last resort, display "unknown" for the FirstName component.
					// A blank contact is not desirable.
					if ( target.CompanyName.Length==0 ) {
						ResourceManager resources = ResourceHelper.GetResourceManager();
						target.FirstName = LocalizationHelper.LoadString("unknown", resources);
					}
				}
			}
		}

		/// <summary>
		/// Copies contact details, then merges e-mails, phones and messengers. Personal entries on
		/// the target survive.
		/// </summary>
		public static void SyncContact(IContact target, IContact source) {
			SyncContactInfo(target, source);
			SyncContactEMail(target, source);
			SyncContactPhone(target, source);
			SyncContactMessengers(target, source);
		}

		#endregion
	}
}
