using System;
using System.Collections;
using System.IO;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Library;

namespace SyriFen.Presence.WiredRedService
{
	/// <summary>
	/// One chat or file-transfer conversation carried by WiredRed messages. Every message of a
	/// session carries the session ID (property 10200) and its ChatMessageType (10201), beside the
	/// sender's name (103), UID (109) and time (106); the remote participants are its recipients.
	/// Participants never hold the local contact.
	/// </summary>
	public class ChatSession : IChatSession
	{
		private static bool recordChats = true;
		private static string receivedFilesDir = null;
		private static readonly object logLock = new object();

		private WiredRedService	m_wrs;
		private IWiredRedContact	m_localContact;
		private IWiredRedContact	m_initiator;
		private ArrayList			m_participants = new ArrayList();
		private string				m_sessionID;
		private bool				m_initiatedByMe;
		private bool				m_fileTransferOnly;
		private bool				m_connectToExistingChat;
		private string[]			m_filenames;

		public event ChatTextHandler			Text;
		public event ChatFilesSentHandler		FilesSent;
		public event ChatFilesHandler			Files;
		public event ChatFileReceivedHandler	FileReceived;
		public event EventHandler				FileReceivingFinished;
		public event ChatUserHandler			ParticipantAdded;
		public event ChatUserHandler			ParticipantRemoved;

		/// <summary>
		/// A chat the local user opens with the given contacts.
		/// </summary>
		public ChatSession(WiredRedService wrs, IWiredRedContact localContact, IWiredRedContact[] contacts)
		{
			m_wrs			= wrs;
			m_localContact	= localContact;
			m_initiator		= localContact;
			m_initiatedByMe	= true;
			m_sessionID		= Guid.NewGuid().ToString("B");
			m_participants.AddRange(contacts);
		}

		/// <summary>
		/// A session the local user opens only to send the files to the contacts; the files go out
		/// when the session is shown.
		/// </summary>
		public ChatSession(WiredRedService wrs, IWiredRedContact localContact, IWiredRedContact[] contacts, string[] filenames)
			: this(wrs, localContact, contacts)
		{
			m_fileTransferOnly	= true;
			m_filenames			= filenames;
		}

		/// <summary>
		/// A session another user opened, built from its first message: the sender and every
		/// recipient but the local user take part. The message itself is handled by HandleMessage.
		/// </summary>
		public ChatSession(WiredRedService wrs, IWiredRedContact localContact, string MID, bool fileTransfer)
		{
			m_wrs				= wrs;
			m_localContact		= localContact;
			m_initiatedByMe		= false;
			m_fileTransferOnly	= fileTransfer;
			m_sessionID			= wrs.WiredRedActiveX.GetMessageString(MID, 10200);
			m_initiator			= GetSender(MID);
			m_participants.Add(m_initiator);
			foreach (IWiredRedContact contact in GetRecipients(MID))
			{
				if (FindParticipant(contact.UID) == null)
				{
					m_participants.Add(contact);
				}
			}
		}

		#region Static members
		/// <summary>
		/// Whether RecordMessage writes to the chat history file.
		/// </summary>
		public static bool RecordChats
		{
			get {return recordChats;}
			set {recordChats = value;}
		}

		/// <summary>
		/// Where received files are saved; until set, the documents folder.
		/// </summary>
		public static string ReceivedFilesDir
		{
			get
			{
				if (receivedFilesDir == null || receivedFilesDir.Length == 0)
				{
					return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				}
				return receivedFilesDir;
			}
			set {receivedFilesDir = value;}
		}

		private static string ChatLogFile
		{
			get {return Path.Combine(Win32Utility.RoamableUserDataDirectory, "chatHistory.txt");}
		}

		/// <summary>
		/// The whole chat history; empty when nothing was recorded.
		/// </summary>
		public static string GetChatLog()
		{
			lock (logLock)
			{
				if (!File.Exists(ChatLogFile))
				{
					return "";
				}
				return File.ReadAllText(ChatLogFile);
			}
		}

		public static void ClearChatLog()
		{
			lock (logLock)
			{
				if (File.Exists(ChatLogFile))
				{
					File.Delete(ChatLogFile);
				}
			}
		}
		#endregion

		#region Properties
		internal WiredRedService WiredRed
		{
			get {return m_wrs;}
			set {m_wrs = value;}
		}

		public string SessionID
		{
			get {return m_sessionID;}
		}

		public bool InitiatedByMe
		{
			get {return m_initiatedByMe;}
		}

		public bool ConnectToExistingChat
		{
			get {return m_connectToExistingChat;}
			set {m_connectToExistingChat = value;}
		}

		public bool FileTransferOnly
		{
			get {return m_fileTransferOnly;}
		}

		public string[] Filenames
		{
			get {return m_filenames;}
			set {m_filenames = value;}
		}

		public IWiredRedContact[] Participants
		{
			get
			{
				lock (m_participants)
				{
					return (IWiredRedContact[]) m_participants.ToArray(typeof(IWiredRedContact));
				}
			}
		}

		public IWiredRedContact Initiator
		{
			get {return m_initiator;}
		}
		#endregion

		/// <summary>
		/// Only chats take more participants; a file transfer keeps the ones it started with.
		/// </summary>
		public bool CanAddParticipant()
		{
			return !m_fileTransferOnly;
		}

		public void AddParticipant(IWiredRedContact contact)
		{
			lock (m_participants)
			{
				if (FindParticipant(contact.UID) != null)
				{
					return;
				}
				m_participants.Add(contact);
			}
			Events.Fire(ParticipantAdded, this, contact);
			// Everyone in the session, the newcomer too, learns who is now in it.
			SendMessage(ChatMessageType.AddParticipant, "-", null);
		}

		public void RemoveParticipant(IWiredRedContact contact, bool offline)
		{
			IWiredRedContact participant;
			lock (m_participants)
			{
				participant = FindParticipant(contact.UID);
				if (participant == null)
				{
					return;
				}
				m_participants.Remove(participant);
			}
			Events.Fire(ParticipantRemoved, this, participant);
		}

		public void SendText(string text)
		{
			SendMessage(ChatMessageType.Message, text, null);
		}

		public void SendFiles(string[] filenames)
		{
			ChatMessageType type = m_fileTransferOnly ? ChatMessageType.FileSession : ChatMessageType.Files;
			if (SendMessage(type, "-", filenames))
			{
				Events.Fire(FilesSent, this, filenames);
			}
		}

		/// <summary>
		/// Saves the files offered by the message to ReceivedFilesDir, or declines them, and
		/// clears the message either way.
		/// </summary>
		public void ReceiveFiles(string messageID, bool saveToDisk)
		{
			ESDK.IESDKX wr = m_wrs.WiredRedActiveX;
			if (saveToDisk)
			{
				IWiredRedContact sender = GetSender(messageID);
				DateTime time = DateTime.FromOADate(wr.GetMessageDateTime(messageID, 106));
				int count = wr.GetMessageAttachmentCount(messageID);
				for (int i = 0; i < count; i++)
				{
					ChatFileReceivedEventArgs args = new ChatFileReceivedEventArgs();
					args.Sender = sender;
					args.DateTime = time;
					args.ReceivedFilename = Path.Combine(ReceivedFilesDir, Path.GetFileName(wr.GetMessageAttachmentName(messageID, i)));
					try
					{
						args.Succeeded = wr.GetMessageAttachmentAsFile(messageID, i, args.ReceivedFilename);
					}
					catch (Exception ex)
					{
						Log.LogError("ChatSession", "Could not save received file " + args.ReceivedFilename, ex);
						args.Succeeded = false;
					}
					Events.Fire(FileReceived, this, args);
				}
			}
			wr.ClearMessage(messageID);
			Events.Fire(FileReceivingFinished, this, EventArgs.Empty);
		}

		/// <summary>
		/// Leaving on purpose tells the others; going offline does not, since their clients see
		/// the status change. The session is then ended at the service.
		/// </summary>
		public void Close(bool offline)
		{
			if (!offline && m_participants.Count > 0)
			{
				SendMessage(ChatMessageType.RemoveParticipant, "-", null);
			}
			m_wrs.EndChatSession(this);
		}

		public void HandleMessage(string messageID)
		{
			ESDK.IESDKX wr = m_wrs.WiredRedActiveX;
			ChatMessageType type = (ChatMessageType) wr.GetMessageInteger(messageID, 10201);
			IWiredRedContact sender = GetSender(messageID);
			DateTime time = DateTime.FromOADate(wr.GetMessageDateTime(messageID, 106));

			switch (type)
			{
				case ChatMessageType.Message:
					AddFromMessage(sender);
					ChatTextEventArgs textArgs = new ChatTextEventArgs();
					textArgs.Text = wr.GetMessageBodyAsText(messageID);
					textArgs.Sender = sender;
					textArgs.DateTime = time;
					wr.ClearMessage(messageID);
					Events.Fire(Text, this, textArgs);
					break;
				case ChatMessageType.AddParticipant:
					AddFromMessage(sender);
					foreach (IWiredRedContact contact in GetRecipients(messageID))
					{
						AddFromMessage(contact);
					}
					wr.ClearMessage(messageID);
					break;
				case ChatMessageType.RemoveParticipant:
					wr.ClearMessage(messageID);
					RemoveParticipant(sender, false);
					break;
				case ChatMessageType.Files:
				case ChatMessageType.FileSession:
					// The message stays until ReceiveFiles saves or declines its files.
					ChatFileEventArgs fileArgs = new ChatFileEventArgs();
					fileArgs.Sender = sender;
					fileArgs.MessageId = messageID;
					fileArgs.DateTime = time;
					fileArgs.Filenames = new ArrayList();
					int count = wr.GetMessageAttachmentCount(messageID);
					for (int i = 0; i < count; i++)
					{
						fileArgs.Filenames.Add(Path.GetFileName(wr.GetMessageAttachmentName(messageID, i)));
					}
					Events.Fire(Files, this, fileArgs);
					break;
				default:
					wr.ClearMessage(messageID);
					break;
			}
		}

		/// <summary>
		/// Appends a line to the chat history file while RecordChats is on; an empty name marks a
		/// notice rather than something a participant said.
		/// </summary>
		public void RecordMessage(string name, string message)
		{
			if (!recordChats)
			{
				return;
			}
			string line = "[" + DateTime.Now.ToString() + "] " + (name != null && name.Length > 0 ? name + ": " : "") + message + System.Environment.NewLine;
			try
			{
				lock (logLock)
				{
					File.AppendAllText(ChatLogFile, line);
				}
			}
			catch (Exception ex)
			{
				Log.LogError("ChatSession", "Could not record chat message", ex);
			}
		}

		#region Helpers
		private IWiredRedContact FindParticipant(string uid)
		{
			foreach (IWiredRedContact contact in m_participants)
			{
				if (contact.UID == uid)
				{
					return contact;
				}
			}
			return null;
		}

		private void AddFromMessage(IWiredRedContact contact)
		{
			if (contact.UID == m_localContact.UID)
			{
				return;
			}
			lock (m_participants)
			{
				if (FindParticipant(contact.UID) != null)
				{
					return;
				}
				m_participants.Add(contact);
			}
			Events.Fire(ParticipantAdded, this, contact);
		}

		/// <summary>
		/// The known contact for the UID, so the session and the contact lists share one object;
		/// otherwise a new contact with the given name.
		/// </summary>
		private IWiredRedContact GetContact(string uid, string displayName)
		{
			IWiredRedContact contact = m_wrs.GetContactByUID(uid);
			if (contact == null)
			{
				contact = new WiredRedContact(uid, string.Empty, uid, PresenceProvider.WiredRed, PresenceStatus.online, displayName);
			}
			return contact;
		}

		private IWiredRedContact GetSender(string MID)
		{
			ESDK.IESDKX wr = m_wrs.WiredRedActiveX;
			return GetContact(wr.GetMessageString(MID, 109), wr.GetMessageString(MID, 103));
		}

		/// <summary>
		/// Every user the message went to, but the local user.
		/// </summary>
		private ArrayList GetRecipients(string MID)
		{
			ESDK.IESDKX wr = m_wrs.WiredRedActiveX;
			ArrayList recipients = new ArrayList();
			int count = wr.GetMessageRecipientCount(MID);
			for (int i = 0; i < count; i++)
			{
				string name = wr.GetMessageRecipientName(MID, i);
				int users = wr.GetMessageRecipientUserCount(MID, i);
				for (int u = 0; u < users; u++)
				{
					string uid = wr.GetMessageRecipientUser(MID, i, u);
					if (uid != m_localContact.UID)
					{
						recipients.Add(GetContact(uid, name));
					}
				}
			}
			return recipients;
		}

		/// <summary>
		/// Sends one message of the session to every participant; false when there is nobody to
		/// send to or the control refused it.
		/// </summary>
		private bool SendMessage(ChatMessageType type, string body, string[] attachments)
		{
			IWiredRedContact[] participants = Participants;
			if (participants.Length == 0)
			{
				return false;
			}
			ESDK.IESDKX wr = m_wrs.WiredRedActiveX;
			string mid = wr.CreateMessage();
			wr.SetMessageString(mid, 10200, m_sessionID);
			wr.SetMessageInteger(mid, 10201, (int)type);
			wr.SetMessageString(mid, 103, ((IPresenceContact)m_localContact).DisplayName);
			wr.SetMessageString(mid, 109, m_localContact.UID);
			wr.SetMessageDateTime(mid, 106, DateTime.Now.ToOADate());
			wr.SetMessageBodyAsText(mid, body);
			foreach (IWiredRedContact contact in participants)
			{
				wr.SetMessageRecipient(mid, ((IPresenceContact)contact).DisplayName, contact.UID);
			}
			bool ok = true;
			if (attachments != null)
			{
				foreach (string file in attachments)
				{
					ok = ok && wr.SetMessageAttachmentAsFile(mid, file);
				}
			}
			ok = ok && wr.SetMessage(mid);
			wr.ClearMessage(mid);
			return ok;
		}
		#endregion
	}
}
