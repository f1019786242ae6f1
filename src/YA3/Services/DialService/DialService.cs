/*
 * Turns contacts, bare numbers, call-log entries and conference meetings into dialable strings,
 * places calls on the active phone device, and learns number corrections. ToDialableNumber builds
 * a DialHandler whose EditedNumber may be rewritten from a cache of corrected numbers or given the
 * dialling prefix, and callers may edit it before handing it to Dial. After a call is placed,
 * RememberEdit compares the edited number with the original; when the last six characters agree,
 * it records the correction in the cache and may rewrite a personal contact's phone, keeping an
 * undo record per call in lastChanges. If the call then fails with an invalid address,
 * OnLineFailed reverses those changes, and OnLineDisconnected drops the per-call state. The cache
 * is loaded from the store service in the constructor and written back in Shutdown.
 */
namespace SyriFen.YA3.Services.DialService
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using SyriFen.BootStrapper;
	using SyriFen.YA3.Calllog;


	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Prerequisite("SyriFen.Contacts.ContactsService")]
	[Prerequisite("SyriFen.Framework.ActionListService")]
	[Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
	[Bootable(BootableType.Service)]
	public class DialService : SyriFen.Telephony.Management.ICallHandler
	{
		/// <summary>
		/// Number of trailing characters two number roots must share in SameRoot for an edit to be
		/// learned, e.g. "5551234567" and "915551234567" share "234567"; RememberEdit also requires
		/// both roots to be longer than this so Substring never gets a negative start.
		/// </summary>
		private const int MatchLength = 6;

		/// <summary>
		/// Maps a number root to the root to dial in its place; RememberEdit also stores each
		/// edited root as mapping to itself, so redialling it skips the dialling prefix.
		/// </summary>
		private Hashtable cache;

		private AppSettingsService appSettingsService;
		private SyriFen.Contacts.ContactsService pimService;
		private readonly SyriFen.Framework.ActionListService actionListService;
		private readonly SyriFen.Telephony.Device activedevice;

		/// <summary>
		/// Undo record per call: written by RememberEdit, consumed by OnLineFailed, discarded on
		/// other failures and on disconnect.
		/// </summary>
		private readonly Dictionary<SyriFen.Telephony.ICall, ReverseEditData> lastChanges;
		/// <summary>
		/// Per-call flag seeded false when a call is placed or announced to OnNewCall and set true
		/// only on an invalid-address failure; RememberEdit indexes it directly, so the call needs
		/// an entry before learning runs.
		/// </summary>
		private readonly Dictionary<SyriFen.Telephony.ICall, bool> callFailed;

		/// <summary>
		/// Guards lastChanges, callFailed and the cache changes in the dial paths and event
		/// handlers; the PrepareToDial overloads lock on the instance instead.
		/// </summary>
		private readonly Object lockingObjects;

		/// <summary>
		/// Carries the contact, the phone, the number as first given and a separately editable
		/// number that Dial actually uses.
		/// </summary>
		public class DialHandler : IDialHandler, System.ICloneable
		{
			private SyriFen.Contacts.IContact contact;
			private SyriFen.Contacts.IPhone phone;
			private string originalNumber = string.Empty;
			private string editedNumber = string.Empty;


			private DialHandler()
			{ }

			public DialHandler(SyriFen.Contacts.IContact contact, SyriFen.Contacts.IPhone phone, string original)
			{
				this.contact = contact;
				this.phone = phone;

				if (original != null)
				{
					originalNumber = original;
					// Keeps only digits, '#', ',', space, '*' and '^' before CompressBlanks, so
					// "(555) 123-4567" becomes "555 1234567"; a null original leaves both numbers
					// empty.
					editedNumber = SyriFen.Text.StringTools.CompressBlanks(Regex.Replace(originalNumber, "[^0123456789#, \\*\\^]", string.Empty));
				}
			}

			public SyriFen.Contacts.IContact Contact
			{
				get
				{
					return contact;
				}
			}


			public SyriFen.Contacts.IPhone Phone
			{
				get
				{
					return phone;
				}
			}

			public string OriginalNumber
			{
				get
				{
					return originalNumber;
				}
			}

			public string EditedNumber
			{
				get
				{
					return editedNumber;
				}
				set
				{
					// Null is stored as empty so readers of EditedNumber never receive null.
					if (value == null)
					{
						editedNumber = string.Empty;
					}
					else
					{
						editedNumber = value;
					}
				}
			}

			/// <summary>
			/// The contact is shared by reference; the phone is cloned only if it implements
			/// ICloneable, otherwise the clone's phone stays null.
			/// </summary>
			public object Clone()
			{
				DialHandler dh = new DialHandler();

				dh.contact = this.contact;
				dh.editedNumber = this.editedNumber;
				dh.originalNumber = this.originalNumber;

				if (this.phone != null)
				{
					System.ICloneable cln = this.phone as System.ICloneable;

					if (cln != null)
					{
						dh.phone = (SyriFen.Contacts.IPhone)cln.Clone();
					}
				}
				return dh;
			}
		}

		/// <summary>
		/// Linear search using the phone's Equals; contact and its Phones array must be non-null.
		/// </summary>
		public static bool IsValidContactPhone(SyriFen.Contacts.IContact contact, SyriFen.Contacts.IPhone phone)
		{
			for (int i = 0; i < contact.Phones.Length; ++i)
			{
				if (contact.Phones[i].Equals(phone))
				{
					return true;
				}
			}
			return false;
		}

		public bool PrepareToDial(SyriFen.Contacts.IContact contact, out IDialHandler dialHandler)
		{
			lock (this)
			{
				if (contact == null)
				{
					throw new System.ArgumentNullException("contact", "Contact can not be null");
				}

				// Forwards the contact's default phone; the three-argument overload then checks
				// that it belongs to the contact, and the nested lock on the same instance is
				// re-entrant.
				return PrepareToDial(contact, contact.DefaultPhone, out dialHandler);
			}
		}


		/// <summary>
		/// A null contact needs a phone with a number, whose first account code is appended and the
		/// combined string sent through the string overload; otherwise the contact must have
		/// phones, and a given phone must be one of them.
		/// </summary>
		public bool PrepareToDial(SyriFen.Contacts.IContact contact, SyriFen.Contacts.IPhone phone, out IDialHandler dialHandler)
		{
			lock (this)
			{
				if (contact == null)
				{
					//The phone is a stand alone quick connect phone
					if (phone == null || phone.Number == null || phone.Number.Length == 0)
						throw new ArgumentException("Contact and Phone can not be null at the same time");

					string number = phone.Number;

					// concatentate the account code.
					if (phone.AccountCodes != null && phone.AccountCodes.Length > 0)
					{
						number += phone.AccountCodes[0].Number;
					}

					return PrepareToDial(number, out dialHandler);
				}
				else
				{
					if (contact.Phones == null || contact.Phones.Length == 0)
					{
						throw new System.ArgumentException("Contact must have at least one phone number");
					}

					dialHandler = null;

					SyriFen.Contacts.IPhone phoneUsed = phone;

					if (phoneUsed == null)
					{
						phoneUsed = contact.DefaultPhone;
					}
					else if (!IsValidContactPhone(contact, phone))
					{
						throw new System.ArgumentException("Number must be one of the contact's phone number");
					}

					// An empty number makes ToDialableNumber take the number and account code from
					// phoneUsed itself.
					return ToDialableNumber(contact, phoneUsed, string.Empty, out dialHandler);
				}
			}
		}

		public  bool PrepareToDial(string number, out IDialHandler dialHandler)
		{
			lock (this)
			{
				dialHandler = null;
				// A null or empty number returns false with a null handler; otherwise the result
				// is ToDialableNumber's flag, true only when a long number was not found in the
				// cache.
				return !string.IsNullOrEmpty(number) && ToDialableNumber(null, null, number, out dialHandler);
			}
		}


		/// <summary>
		/// Unlike the other overloads this one takes no lock itself and relies on the string
		/// overload's lock.
		/// </summary>
		public bool PrepareToDial(SyriFen.YA3.Calllog.ICallLogEntry2 entry, out IDialHandler dialHandler)
		{
			if (entry == null)
			{
				throw new System.ArgumentNullException("entry", "CallLogEntry can not be null");
			}

			// Entries of unspecified type get a handler holding the raw number with no cache
			// lookup or prefix, and return false.
			if (entry.Type == SyriFen.YA3.Calllog.CallType.Unspecified)
			{
				dialHandler = new DialHandler(null, null, entry.DialableNumber);
				return false;
			}

			return PrepareToDial(entry.DialableNumber, out dialHandler);
		}

		/// <summary>
		/// Dials on a specific line by casting the active device to Phone&lt;MitaiLine&gt;; an
		/// InvalidOperationException is logged and swallowed, while other exceptions propagate to
		/// the caller.
		/// </summary>
		public void Dial(IDialHandler dialHandler, SyriFen.Telephony.Line line)
		{
			if (dialHandler == null || line == null)
			{
				return;
			}

			lock (lockingObjects)
			{
				// The handler's number is reduced to a plain number and must be a valid phone or
				// feature access code; otherwise nothing is dialed and nothing is logged.
				string normalizedNumber = SyriFen.Text.StringTools.ExtractNumber(dialHandler.EditedNumber);

				if (SyriFen.Text.PhoneParser.IsValidPhone(normalizedNumber) || SyriFen.Text.PhoneParser.IsValidFac(normalizedNumber))
				{
					try
					{
						SyriFen.Telephony.ICall call = ((SyriFen.Telephony.Phone<SyriFen.Telephony.MitaiLine>)activedevice).Dial(normalizedNumber, line);
						// Seeded before RememberEdit, whose callFailed lookup would otherwise
						// throw KeyNotFoundException for this call.
						callFailed[call] = false;

						// Writing the normalized form back means RememberEdit learns the number
						// that was actually dialed.
						if (normalizedNumber != dialHandler.EditedNumber)
						{
							dialHandler.EditedNumber = normalizedNumber;
						}
						RememberEdit(dialHandler, call);
					}
					catch (System.InvalidOperationException exp)
					{
						SyriFen.Application.Log.LogException("DialService", exp);
					}
				}
			}
		}

		public void Dial(IDialHandler dialHandler)
		{
			if (dialHandler == null)
			{
				return;
			}

			SyriFen.Telephony.ICall outCall = null;

			string normalizedNumber = SyriFen.Text.StringTools.ExtractNumber(dialHandler.EditedNumber);

			if (SyriFen.Text.PhoneParser.IsValidPhone(normalizedNumber)
				|| SyriFen.Text.PhoneParser.IsValidFac(normalizedNumber))
			{
				if (activedevice.CanDial)
				{
					lock (lockingObjects)
					{
						if (activedevice.Dial(normalizedNumber, out outCall))
						{
							if (dialHandler.EditedNumber != normalizedNumber)
							{
								dialHandler.EditedNumber = normalizedNumber;
							}
							if (outCall != null)
								callFailed[outCall] = false;
						}
					}
				}
			}

			// Runs even when nothing was dialed; outCall is then null and RememberEdit returns at
			// once.
			RememberEdit(dialHandler, outCall);
		}

		public void Dial(string phoneNumber)
		{
			SyriFen.Telephony.ICall outCall;
			// The placed call is discarded, so nothing is learned from this path.
			Dial(phoneNumber, out outCall);
		}

		/// <summary>
		/// Example: access "5551234", bridge "987", guest PIN "42", empty suffix gives
		/// "5551234,,,,98742#"; a moderator sends ModeratorPIN instead, and a suffix "12" is
		/// appended as "^12" unless it already starts with '^'.
		/// </summary>
		public void Dial(SyriFen.YA3.QuickConference.QCMeeting meeting)
		{
			if (meeting == null)
			{
				return;
			}

			string accessnumber, suffixraw;

			// Splits the meeting's access number into the number to dial and a raw suffix carried
			// to the end of the string.
			SyriFen.Text.StringTools.ParseNumber(out accessnumber, out suffixraw, meeting.AccessNumber);

			if (string.IsNullOrEmpty(accessnumber))
			{
				SyriFen.Application.Log.LogError("DialService", "Can not join a QC with an empty access number");
				return;
			}

			StringBuilder sb = new StringBuilder(128);
			sb.Append(accessnumber);

			//4 pause
			sb.Append(",,,,");
			sb.Append(meeting.BridgeNumber);
			if (!meeting.JoinAsModerator)
			{
				if (!string.IsNullOrEmpty(meeting.AccessPIN))
				{
					sb.Append(meeting.AccessPIN);
				}
				sb.Append("#");
			}
			else
			{
				sb.Append(meeting.ModeratorPIN);
				sb.Append("#");
			}
			if (! string.IsNullOrEmpty(suffixraw) && SyriFen.Text.StringTools.LeftString(suffixraw, 1) != "^")
			{
				sb.Append("^");
			}
			sb.Append(suffixraw);

			// The pauses stay in the number: the call dials the access number and sends the rest as
			// tones after them.
			string newNumber = sb.ToString();
			// Only the access number part is validated; the composed string with pauses, PIN and
			// suffix goes to the device as built.
			if (SyriFen.Text.PhoneParser.IsValidPhone(SyriFen.Text.StringTools.ExtractNumber(accessnumber)) && activedevice.CanDial)
			{
				lock (lockingObjects)
				{
					SyriFen.Telephony.MitaiCall outCall = (SyriFen.Telephony.MitaiCall)((SyriFen.Telephony.Phone<SyriFen.Telephony.MitaiLine>)activedevice).Dial(newNumber);
					// A call the phone system refused (logged by the telephony service) is left, as on the other paths.
					if (outCall == null)
					{
						return;
					}
					// Marks the call as a conference call and, for moderators, attaches the
					// moderator URL before seeding the failure flag.
					outCall.QCOriented = true;
					if (meeting.JoinAsModerator)
					{
						outCall.QCModeratorURL = meeting.GetModeratorUrl();
					}
					callFailed[outCall] = false;
				}
			}
		}

		/// <summary>
		/// Updates the quick-connect display through the action list before validating, so the
		/// display changes even when the number is rejected; call stays null when the number is
		/// invalid, the device cannot dial or the device returns none.
		/// </summary>
		public void Dial(string phoneNumber, out SyriFen.Telephony.ICall call)
		{
			call = null;

			phoneNumber = SyriFen.Text.StringTools.ExtractNumber(phoneNumber);

			actionListService.ExecuteAction("SetQuickConnectDisplay", this, phoneNumber, null, true);

			if (SyriFen.Text.PhoneParser.IsValidPhone(phoneNumber) || SyriFen.Text.PhoneParser.IsValidFac(phoneNumber))
			{
				if (activedevice.CanDial)
				{
					lock (lockingObjects)
					{
						activedevice.Dial(phoneNumber, out call);

						if (call != null)
							callFailed[call] = false;
					}
				}
			}
		}

		/// <summary>
		/// Learns a correction only for a non-failed call whose edited number is a valid phone,
		/// whose original is not canonical, whose two roots are longer than MatchLength and share
		/// their last MatchLength characters.
		/// </summary>
		public void RememberEdit(IDialHandler handler, SyriFen.Telephony.ICall call)
		{
			if (call == null)
				return;

			string oroot, osuffix, eroot, esuffix;
			string edited;
			ReverseEditData oldData;

			lock (lockingObjects)
			{
				// Any earlier undo record for this call is dropped first so a later failure can
				// only reverse the latest edit.
				lastChanges.Remove(call);

				if (callFailed[call])
					return;

				if (handler == null)
					return;

				if (handler.EditedNumber == null || handler.EditedNumber.Length == 0)
					return;

				// A bare number with no contact, no phone and no original has nothing to compare
				// against and is not learned.
				if (handler.Contact == null && handler.Phone == null)
				{
					if (handler.OriginalNumber == null || handler.OriginalNumber == string.Empty)
						return;
				}

				//never edit for quick connect
				if (handler.Contact != null && handler.Contact.ContactType == SyriFen.Contacts.ContactType.Unspecified)
					return;

				if (handler.Contact != null && !IsValidContactPhone(handler.Contact, handler.Phone))
					return;

				edited = SyriFen.Text.StringTools.ExtractNumber(handler.EditedNumber);

				//keep all original formats.
				if (handler.OriginalNumber != null && handler.OriginalNumber.Length > 0)
				{
					// When OriginalNumber is empty, as for contact paths where ToDialableNumber
					// received an empty number, the root comes from the phone's stored number.
					SyriFen.Text.StringTools.ParseNumber(out oroot, out osuffix, handler.OriginalNumber);
				}
				else
				{
					oroot = SyriFen.Text.StringTools.ExtractNumber(handler.Phone.Number);
				}

				SyriFen.Text.StringTools.ParseNumber(out eroot, out esuffix, edited);

				//sanity check.
				if (IsCanonical(oroot))
					return;

				if (!SyriFen.Text.PhoneParser.IsValidPhone(edited))
					return;

				// Guarantees SameRoot's Substring calls have non-negative start indexes.
				if (oroot.Length <= MatchLength || eroot.Length <= MatchLength)
					return;
				if (!SameRoot(oroot, eroot))
					return;

				// The record is stored before the cache changes so RemoveFromCache and AddToCache
				// fill the same object that OnLineFailed later reads.
				oldData = new ReverseEditData();
				lastChanges[call] = oldData;

				// Example: with "5551234567" mapped to "95551234567" and eroot "815551234567", the
				// old key and any key mapping to "5551234567" are removed, then "5551234567" maps
				// to "815551234567" and "815551234567" to itself.
				RemoveFromCache(oroot, ref oldData);

				// update or merge our records.
				AddToCache(oroot, eroot, ref oldData);
				AddToCache(eroot, eroot, ref oldData);

				// The contact record is rewritten only for a personal phone on a specified contact
				// whose root actually changed.
				if (handler.Contact == null  || handler.Contact.ContactType == SyriFen.Contacts.ContactType.Unspecified || handler.Phone.ContactType != SyriFen.Contacts.ContactType.Personal
					|| eroot == oroot)
				{
					return;
				}

				// Correct the contact info.
				bool fUpdatedOk = false;
				int iPhoneIndex = -1;

				// The phone is located by equality, or when there is no phone by matching its
				// extracted number to the original root.
				if (handler.Phone != null)
				{
					for (int i = 0; i < handler.Contact.Phones.Length; i++)
					{
						if (handler.Phone.Equals(handler.Contact.Phones[i]))
						{
							iPhoneIndex = i;
							break;
						}
					}
				}
				else
				{
					for (int i = 0; i < handler.Contact.Phones.Length; i++)
					{
						if (oroot == SyriFen.Text.StringTools.ExtractNumber(handler.Contact.Phones[i].Number))
						{
							iPhoneIndex = i;
							break;
						}
					}
				}

				// The old number and its index are saved before overwriting so OnLineFailed can
				// put it back and save the contact again.
				if (iPhoneIndex > -1)
				{
					lastChanges[call].Contact = handler.Contact;
					lastChanges[call].PhoneIndex = iPhoneIndex;
					lastChanges[call].OldPhoneNumber = handler.Contact.Phones[iPhoneIndex].Number;
					handler.Contact.Phones[iPhoneIndex].Number = eroot;

					fUpdatedOk = true;
				}

				if (fUpdatedOk)
				{
					pimService.UpdateContact(handler.Contact, SyriFen.Contacts.OperationContext.DontCare);
				}
			}
		}

		/// <summary>
		/// Shows a modal entry dialog; OK returns the extracted number from the combo box text, and
		/// any other result returns an empty string.
		/// </summary>
		public string ShowEditPhoneDialog(string inputPhoneNumber)
		{
			PhoneEntryForm dlg = new PhoneEntryForm();

			dlg.InputText = inputPhoneNumber;
			dlg.Caption = SyriFen.Library.LocalizationHelper.LoadString("enternumbertodial", ResourceHelper.GetResourceManager());
			dlg.HelpString = "Enternum.html";
			dlg.TopMost = true;

			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				return SyriFen.Text.StringTools.ExtractNumber(dlg.inputComboBox.Text);
			}
			return string.Empty;
		}

		public bool IsCanonical(string number)
		{
			// Only a leading '+' after trimming counts as canonical; such numbers go through TAPI
			// translation instead of the cache.
			return number.Trim().StartsWith("+");
		}

		public bool DefaultPhoneOnly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Empties the learned cache only; undo records in lastChanges are left as they are.
		/// </summary>
		internal void Clear()
		{
			this.cache.Clear();
		}

		private bool IsCached(string number)
		{
			return this.cache.ContainsKey(number);
		}

		/// <summary>
		/// Every removed entry is copied into RemovedCache so OnLineFailed can restore it.
		/// </summary>
		private void RemoveFromCache(string number, ref ReverseEditData oldData)
		{
			// kill direct references
			if (this.IsCached(number))
			{
				oldData.RemovedCache.Add(number, this.cache[number]);
				this.cache.Remove(number);
			}

			// kill indirect references
			ArrayList keys = new ArrayList();
			if (this.cache.ContainsValue(number))
			{
				foreach (object key in this.cache.Keys)
				{
					if (this.cache[key] as string == number)
					{
						keys.Add(key);
					}
				}
				foreach (object key in keys)
				{
					oldData.RemovedCache.Add(key, this.cache[key]);
					this.cache.Remove(key);
				}
			}
		}

		/// <summary>
		/// Uses the indexer, so when the original and edited roots are equal the second call
		/// overwrites the same key instead of throwing.
		/// </summary>
		private void AddToCache(string key, string val, ref ReverseEditData oldData)
		{
			oldData.AddedCache[key] = val;

			this.cache[key] = val;
		}

		/// <summary>
		/// Compares the last MatchLength characters; both strings must be at least that long.
		/// </summary>
		private static bool SameRoot(string originalNumber, string newNumber)
		{
			return originalNumber.Substring(originalNumber.Length - MatchLength)
				== newNumber.Substring(newNumber.Length - MatchLength);
		}

		/// <summary>
		/// Example: "+1 555 123-4567" becomes segments "+1", "555", "123", "4567", sent as
		/// "+1(555)1234567" to LineTranslateAddress; fewer than three segments or any exception
		/// logs an error and returns the input unchanged.
		/// </summary>
		private static string TapiToDialable(string number)
		{
			string ret = number;
			try
			{
				char[] delim = { ' ', '-', '.', '(', ')' };
				foreach (char c in delim)
				{
					ret = ret.Replace(c, ' ');
				}
				ret = SyriFen.Text.StringTools.CompressBlanks(ret);	// combine blanks so the split works
				char[] tapiDelim = { ' ' };
				string[] stra = ret.Split(tapiDelim);

				// need at least three segments to do anything
				if (stra.Length > 2)
				{
					string translationText = stra[0] + "(" + stra[1] + ")";
					for (int i = 2; i < stra.Length; i++)
					{
						translationText = translationText + stra[i];
					}

					SyriFen.Telephony.TapiTools tapiTools = new SyriFen.Telephony.TapiTools();
					ret = tapiTools.LineTranslateAddress(translationText);

					// check if the end is '\0' and truncate if it is.  It makes string comparisons fail if it is there.
					if (SyriFen.Text.StringTools.RightString(ret, 1) == "\0")
						ret = SyriFen.Text.StringTools.LeftString(ret, ret.Length - 1);

					ret = SyriFen.Text.StringTools.ExtractNumber(ret);
				}
				else
				{
					SyriFen.Application.Log.LogError("DialService", "Failed to translate the canonical number -" + number);
					ret = number;
				}
			}
			catch (Exception exp)
			{
				SyriFen.Application.Log.LogError("DialService", "Failed to translate the canonical number", exp);
				ret = number;
			}
			return ret;
		}

		/// <summary>
		/// Keeps digits only; an empty code stays empty, and with AccountCodeLength 6 the code
		/// "1234" becomes "^1234#" while "123456" becomes "^123456".
		/// </summary>
		private string ValidateAccountCode(string accountCode)
		{
			accountCode = SyriFen.Text.StringTools.ExtractDigit(accountCode);

			if (accountCode.Length > 0)
			{
				if (appSettingsService.AccountCodeLength > accountCode.Length)
				{
					return "^" + accountCode + "#";
				}
				else
				{
					return "^" + accountCode;
				}
			}

			return accountCode;
		}

		/// <summary>
		/// converts a number to a PBX dialable number.  It also tries to translate non-local numbers to network
		/// dialable based on the local dialing requirements and some defauls.
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		private bool ToDialableNumber(SyriFen.Contacts.IContact contact, SyriFen.Contacts.IPhone phone, string number, out IDialHandler dialHandler)
		{
			// The returned flag is true only when a long, non-canonical number may be learned: a
			// bare number not in the cache, or a personal contact number not in the cache.
			dialHandler = null;

			string realPhoneNumber = string.Empty;
			string accountCode = string.Empty;

			if (phone != null)
			{
				realPhoneNumber = SyriFen.Text.StringTools.ExtractNumber(phone.Number);

				if (phone.AccountCodes != null && phone.AccountCodes.Length > 0)
				{
					accountCode = phone.AccountCodes[0].Number;
				}
			}

			// A non-empty number overrides the phone's own number and account code.
			if (number.Length > 0)
			{
				SyriFen.Text.StringTools.ParseNumber(out realPhoneNumber, out accountCode, number); ;
			}

			// Example: "5551234,,22" splits to "5551234", "", "22", giving root "5551234" and
			// suffix ",,22", so pauses and trailing tones are kept.
			string[] parts = realPhoneNumber.Split(',');

			realPhoneNumber = parts[0];

			string numberSuffix = string.Empty;

			if (parts.Length > 1)
			{
				numberSuffix = numberSuffix + "," + string.Join(",", parts, 1, parts.Length - 1);
			}

			accountCode = ValidateAccountCode(accountCode);

			string outNumber;

			// Canonical numbers get TAPI translation, a handler with no contact, and no caching.
			if (IsCanonical(realPhoneNumber))
			{
				outNumber = TapiToDialable(realPhoneNumber) + numberSuffix + accountCode;

				dialHandler = new DialHandler(null, null, outNumber);

				return false;
			}
			else
			{
				// Numbers no longer than InternalNumberLength are dialed as given with no prefix,
				// cache or contact in the handler.
				bool isInternalNumberLength = (realPhoneNumber.Length <=  this.appSettingsService.InternalNumberLength);

				bool isCached = false;

				if (!isInternalNumberLength)
				{
					// For a bare number the cached replacement is used when present; otherwise the
					// dialling prefix is prepended and the number is flagged as learnable.
					if (contact == null)
					{
						dialHandler = new DialHandler(null, null, number);

						if (this.IsCached(realPhoneNumber))
						{
							realPhoneNumber = (string)this.cache[realPhoneNumber];
						}
						else
						{
							// prepend it with the dialing prefix and toss it
							realPhoneNumber = this.appSettingsService.DiallingPrefix + realPhoneNumber;
							isCached = true;
						}
					}
					else if (phone.ContactType == SyriFen.Contacts.ContactType.Unspecified || (contact.ContactType == SyriFen.Contacts.ContactType.Unspecified && phone.ContactType == SyriFen.Contacts.ContactType.Unspecified))
					{
						//@Patch: stand alone quick connect phone, 
						realPhoneNumber = this.appSettingsService.DiallingPrefix + realPhoneNumber;
						// Here the prefix is added every time and the cache is neither read nor
						// flagged, so this number is never learned.
						dialHandler = new DialHandler(contact, phone, number);
					}
					else
					{
						// Only personal contacts or phones consult the cache; other contact types
						// keep the stored number without a prefix and return false.
						if (contact.ContactType == SyriFen.Contacts.ContactType.Personal || phone.ContactType == SyriFen.Contacts.ContactType.Personal)
						{
							//only cache for Contact search result
							if (this.IsCached(realPhoneNumber))
							{
								realPhoneNumber = (string)this.cache[realPhoneNumber];
							}
							else
							{
								isCached = true;
							}
						}
						dialHandler = new DialHandler(contact, phone, number);
					}
				}

				if (dialHandler == null)
				{
					dialHandler = new DialHandler(null, null, realPhoneNumber + numberSuffix + accountCode);
				}

				// EditedNumber is always rebuilt from the root, suffix and account code, while
				// OriginalNumber keeps the raw input for RememberEdit.
				dialHandler.EditedNumber = realPhoneNumber + numberSuffix + accountCode;

				return isCached;
			}
		}

		/// <summary>
		/// Subscribes to the call's failure and disconnect events and seeds its failure flag;
		/// OnLineDisconnected removes both subscriptions.
		/// </summary>
		public void OnNewCall(Telephony.ICall call)
		{
			call.Failed += new Telephony.StatusChangeEventHandler(OnLineFailed);
			call.Disconnected += new Telephony.StatusChangeEventHandler(OnLineDisconnected);

			callFailed[call] = false;
		}

		/// <summary>
		/// Looks up the settings, contacts and action-list services, restores the cache stored
		/// under this type's full name or starts an empty one, and registers itself in the service
		/// registry.
		/// </summary>
		public DialService()
		{
			appSettingsService = (AppSettingsService)Framework.App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			pimService = (SyriFen.Contacts.ContactsService)Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Contacts.ContactsService).FullName);
			actionListService = (SyriFen.Framework.ActionListService)Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.ActionListService).FullName);

			activedevice = YAApplication.Phone;

			lastChanges = new System.Collections.Generic.Dictionary<SyriFen.Telephony.ICall, ReverseEditData>();
			callFailed = new System.Collections.Generic.Dictionary<SyriFen.Telephony.ICall, bool>();
			lockingObjects = new Object();

			System.String MyTypeName = this.GetType().FullName;

			Framework.StoreService storeService = (Framework.StoreService)Framework.App.ServiceRegistry.Lookup(typeof(Framework.StoreService).FullName);

			// restore our cache
			this.cache = storeService[MyTypeName] as Hashtable;
			if (this.cache == null)
			{
				this.cache = new Hashtable();
			}

			Framework.App.ServiceRegistry.Add(MyTypeName, this);
		}

		/// <summary>
		/// Writes the cache back under the same key and unregisters; the cache and contacts service
		/// are set to null, so the service must not be used afterwards.
		/// </summary>
		public void Shutdown()
		{
			String MyTypeName = this.GetType().FullName;

			Framework.StoreService storeService = (Framework.StoreService)Framework.App.ServiceRegistry.Lookup(typeof(Framework.StoreService).FullName);
			// persist our cache
			storeService[MyTypeName] = cache;
			Framework.App.ServiceRegistry.Remove(MyTypeName);
			this.pimService = null;
			this.appSettingsService = null;
			this.cache = null;
		}


		private void OnLineFailed(object sender, Telephony.StatusChangeEventArgs args)
		{
			SyriFen.Telephony.ICall call = (SyriFen.Telephony.ICall)sender;

			lock (lockingObjects)
			{
				// Only an invalid address counts as a bad number and undoes the learned edit; for
				// any other failure the undo record is discarded and the edit stays.
				if (args.StatusDetail != SyriFen.Telephony.LineStatusDetail.INVALID_ADDRESS)
				{
					lastChanges.Remove(call);
					return;
				}

				// Marking the call failed makes any later RememberEdit for it return without
				// learning.
				callFailed[call] = true;

				if (this.lastChanges.ContainsKey(call))
				{
					ReverseEditData oldData = this.lastChanges[call];
					this.lastChanges.Remove(call);

					if (oldData != null)
					{
						// Added entries are removed only if the cache still holds the value that
						// was added, and removal comes before restoring so a key both added and
						// removed gets its old mapping back.
						foreach (string key in oldData.AddedCache.Keys)
						{
							if (cache.Contains(key) && cache[key] == oldData.AddedCache[key])
							{
								cache.Remove(key);
							}
						}

						foreach (object key in oldData.RemovedCache.Keys)
						{
							// A removed entry is restored only if nothing has re-added that key
							// since.
							if (!cache.Contains(key))
							{
								cache[key] = oldData.RemovedCache[key];
							}
						}

						if (oldData.Contact != null)
						{
							oldData.Contact.Phones[oldData.PhoneIndex].Number = oldData.OldPhoneNumber;
							pimService.UpdateContact(oldData.Contact, SyriFen.Contacts.OperationContext.DontCare);
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops the call's undo record and failure flag and unsubscribes; removing a newly created
		/// delegate works because delegates compare equal by target and method.
		/// </summary>
		private void OnLineDisconnected(object sender, Telephony.StatusChangeEventArgs args)
		{
			SyriFen.Telephony.ICall call;

			lock (lockingObjects)
			{
				if (lastChanges.ContainsKey((SyriFen.Telephony.ICall)sender))
				{
					lastChanges.Remove((SyriFen.Telephony.ICall)sender);
				}

				if (callFailed.ContainsKey((SyriFen.Telephony.ICall)sender))
				{
					callFailed.Remove((SyriFen.Telephony.ICall)sender);
				}

				call = (SyriFen.Telephony.ICall)sender;
				call.Failed -= new Telephony.StatusChangeEventHandler(OnLineFailed);
				call.Disconnected -= new Telephony.StatusChangeEventHandler(OnLineDisconnected);
			}
		}
	}

	/// <summary>
	/// Undo record for one learned edit: cache entries removed and added, plus the contact phone
	/// that was rewritten; Contact null and PhoneIndex -1 mean no contact was changed.
	/// </summary>
	internal class ReverseEditData
	{
		public Hashtable RemovedCache;
		public Hashtable AddedCache;
		public SyriFen.Contacts.IContact Contact;
		public int PhoneIndex;
		public string OldPhoneNumber;

		public ReverseEditData()
		{
			RemovedCache = new Hashtable();
			AddedCache = new Hashtable();
			Contact = null;
			PhoneIndex = -1;
			OldPhoneNumber = string.Empty;
		}
	}
}
