using System;
using System.Collections;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Library;

namespace SyriFen.YA3.QuickConference
{
	/// <summary>
	/// Keeps the user's saved quick conference meetings in the store, checks them before they are
	/// saved, and tells listeners when they change.
	/// </summary>
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Bootable(BootableType.Service)]
	public class QCSettingsService : StandardService, IBootable
	{
		public event QCSettingsChangedHandler QCSettingsChanged;

		private const int MaxNameLength = 64;

		private static QCSettingsService instance;
		private StoreService storeService;
		private ArrayList meetings;
		private QCMeeting lastDialedQCMeeting;

		private QCSettingsService()
		{
		}

		public static QCSettingsService Instance
		{
			get
			{
				lock (typeof(QCSettingsService))
				{
					if (instance == null)
						instance = new QCSettingsService();
					return instance;
				}
			}
		}

		public string ID
		{
			get
			{
				return "Quick Conference Settings Service";
			}
		}

		public int Count
		{
			get
			{
				lock (this)
				{
					return (meetings == null) ? 0 : meetings.Count;
				}
			}
		}

		/// <summary>
		/// The meeting last joined from the menu or the configuration window; kept for this run only.
		/// </summary>
		public QCMeeting LastDialedQCMeeting
		{
			get { return lastDialedQCMeeting; }
			set { lastDialedQCMeeting = value; }
		}

		/// <summary>
		/// Copies of the saved meetings, in the order they were added.
		/// </summary>
		public QCMeeting[] GetQCMeetings()
		{
			lock (this)
			{
				QCMeeting[] result = new QCMeeting[meetings.Count];
				for (int i = 0; i < meetings.Count; i++)
				{
					result[i] = (QCMeeting)((QCMeeting)meetings[i]).Clone();
				}
				return result;
			}
		}

		/// <summary>
		/// Saves each meeting: one with ID -1 is added under a new ID, any other replaces the saved
		/// meeting with its ID.
		/// </summary>
		public void SetQCMeetings(QCMeeting[] qcMeetings)
		{
			if (qcMeetings == null)
				return;

			QCSettingsChangedType type = QCSettingsChangedType.Unknown;
			lock (this)
			{
				foreach (QCMeeting meeting in qcMeetings)
				{
					if (meeting == null)
						continue;

					QCMeeting copy = (QCMeeting)meeting.Clone();
					int index = IndexOf(copy.ID);
					if (copy.ID == -1 || index < 0)
					{
						if (copy.ID == -1)
							copy.ID = NextID();
						meetings.Add(copy);
						type = QCSettingsChangedType.Added;
					}
					else
					{
						meetings[index] = copy;
					}
				}
				Save();
			}
			FireChanged(type);
		}

		public void DeleteQCMeetings(QCMeeting[] qcMeetings)
		{
			if (qcMeetings == null)
				return;

			lock (this)
			{
				foreach (QCMeeting meeting in qcMeetings)
				{
					if (meeting == null)
						continue;

					int index = IndexOf(meeting.ID);
					if (index >= 0)
						meetings.RemoveAt(index);
				}
				Save();
			}
			FireChanged(QCSettingsChangedType.Unknown);
		}

		/// <summary>
		/// Checks a meeting before it is saved. The name must be unique among the other saved
		/// meetings; a moderator needs a PIN, a participant's PIN may be empty.
		/// </summary>
		public ErrorType ValidateQCMeeting(QCMeeting meeting)
		{
			if (meeting == null)
				return ErrorType.NullMeetingObject;

			string name = (meeting.Name == null) ? string.Empty : meeting.Name.Trim();
			if (name.Length == 0)
				return ErrorType.EmptyQCName;
			if (name.Length > MaxNameLength)
				return ErrorType.NameTooLong;

			lock (this)
			{
				foreach (QCMeeting saved in meetings)
				{
					if (saved.ID != meeting.ID && string.Compare(saved.Name, name, true) == 0)
						return ErrorType.DuplicatedQCName;
				}
			}

			if (string.IsNullOrEmpty(meeting.AccessNumber) || meeting.AccessNumber.Trim().Length == 0)
				return ErrorType.EmptyAccessNumber;

			if (!HasDigitBeforeAccountCode(meeting.AccessNumber))
				return ErrorType.InvalidAccessNumber;

			if (string.IsNullOrEmpty(meeting.BridgeNumber))
				return ErrorType.EmptyBridgeNumber;

			if (meeting.JoinAsModerator)
			{
				if (string.IsNullOrEmpty(meeting.ModeratorPIN))
					return ErrorType.EmptyModeratorPin;
				if (!IsValidPin(meeting.ModeratorPIN))
					return ErrorType.InvalidModeratorPin;
				if (!string.IsNullOrEmpty(meeting.ModeratorURL)
					&& !Uri.IsWellFormedUriString(meeting.ModeratorURL.Trim(), UriKind.Absolute))
					return ErrorType.InvalidModeratorUrl;
			}
			else if (!string.IsNullOrEmpty(meeting.AccessPIN) && !IsValidPin(meeting.AccessPIN))
			{
				return ErrorType.InvalidAccessPin;
			}

			return ErrorType.None;
		}

		/// <summary>
		/// The dial service dials the part before any '^' (the account code), so that part needs
		/// at least one digit.
		/// </summary>
		private static bool HasDigitBeforeAccountCode(string number)
		{
			foreach (char c in number)
			{
				if (c == '^')
					break;
				if (c >= '0' && c <= '9')
					return true;
			}
			return false;
		}

		/// <summary>
		/// A PIN is dialled before the closing '#', so it holds only digits and '*'.
		/// </summary>
		private static bool IsValidPin(string pin)
		{
			foreach (char c in pin)
			{
				if ((c < '0' || c > '9') && c != '*')
					return false;
			}
			return true;
		}

		private int IndexOf(int id)
		{
			for (int i = 0; i < meetings.Count; i++)
			{
				if (((QCMeeting)meetings[i]).ID == id)
					return i;
			}
			return -1;
		}

		private int NextID()
		{
			int id = 0;
			foreach (QCMeeting meeting in meetings)
			{
				if (meeting.ID >= id)
					id = meeting.ID + 1;
			}
			return id;
		}

		/// <summary>
		/// The meetings are kept in the store under this type's full name, one Hashtable of fields
		/// per meeting.
		/// </summary>
		private void Save()
		{
			ArrayList stored = new ArrayList();
			foreach (QCMeeting meeting in meetings)
			{
				Hashtable fields = new Hashtable();
				fields["ID"] = meeting.ID;
				fields["Name"] = meeting.Name;
				fields["AccessNumber"] = meeting.AccessNumber;
				fields["BridgeNumber"] = meeting.BridgeNumber;
				fields["AccessPIN"] = meeting.AccessPIN;
				fields["JoinAsModerator"] = meeting.JoinAsModerator;
				fields["ModeratorPIN"] = meeting.ModeratorPIN;
				fields["ModeratorURL"] = meeting.ModeratorURL;
				stored.Add(fields);
			}
			storeService[this.GetType().FullName] = stored;
		}

		private void Load()
		{
			meetings = new ArrayList();
			ArrayList stored = storeService[this.GetType().FullName] as ArrayList;
			if (stored == null)
				return;

			foreach (object o in stored)
			{
				Hashtable fields = o as Hashtable;
				if (fields == null)
					continue;

				QCMeeting meeting = new QCMeeting();
				meeting.ID = (int)fields["ID"];
				meeting.Name = fields["Name"] as string;
				meeting.AccessNumber = fields["AccessNumber"] as string;
				meeting.BridgeNumber = fields["BridgeNumber"] as string;
				meeting.AccessPIN = fields["AccessPIN"] as string;
				meeting.JoinAsModerator = (bool)fields["JoinAsModerator"];
				meeting.ModeratorPIN = fields["ModeratorPIN"] as string;
				meeting.ModeratorURL = fields["ModeratorURL"] as string;
				meetings.Add(meeting);
			}
		}

		private void FireChanged(QCSettingsChangedType type)
		{
			if (QCSettingsChanged != null)
				Events.Fire(QCSettingsChanged, new object[] { new QCSettingsChangedArgs(type) });
		}

		public void Initialize()
		{
			lock (this)
			{
				if (!started)
				{
					storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
					Load();

					App.ServiceRegistry.Add(this.GetType().FullName, this);
					started = true;
				}
			}
		}

		public void Shutdown()
		{
			lock (this)
			{
				if (started)
				{
					Save();
					App.ServiceRegistry.Remove(this.GetType().FullName);

					storeService = null;
					lastDialedQCMeeting = null;
					started = false;
				}
			}
		}
	}
}
