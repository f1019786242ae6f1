/*
 * Defines a multi-party chat session and the payloads its events carry. Text goes out through
 * SendText and comes in through the Text event. The Files event carries a MessageId of the same
 * kind that ReceiveFiles takes. FileReceived and FileReceivingFinished follow that step.
 * Participants are managed with AddParticipant and RemoveParticipant and reported by the two
 * ChatUserHandler events.
 */
using System;
using System.Collections;

namespace SyriFen.Presence.WiredRedService {

  /// <summary>
  /// These payloads are structs, so each handler gets its own copy, and assigning a field inside
  /// one handler is not seen by the next.
  /// </summary>
  public struct ChatTextEventArgs {
    public string Text;
    public IWiredRedContact Sender;
    public System.DateTime DateTime;
  }

  public struct ChatFileEventArgs {
    public IWiredRedContact Sender;
    public string MessageId;
    public System.DateTime DateTime;
    /// <summary>
    /// Unlike the other fields, this is a reference: every copy of the struct shares the same
    /// ArrayList, and its element type is not fixed by this declaration.
    /// </summary>
    public ArrayList Filenames;
  }

  public struct ChatFileReceivedEventArgs {
    public IWiredRedContact Sender;
    public System.DateTime DateTime;
    public bool Succeeded;
    public string ReceivedFilename;
  }

  public delegate void ChatTextHandler( IChatSession sender, ChatTextEventArgs args );
  public delegate void ChatFilesHandler( IChatSession sender, ChatFileEventArgs args );
  /// <summary>
  /// FilesSent passes a bare string array instead of a payload struct, so it carries no sender
  /// contact or timestamp.
  /// </summary>
  public delegate void ChatFilesSentHandler( IChatSession sender, string[] files );
  public delegate void ChatFileReceivedHandler( IChatSession sender, ChatFileReceivedEventArgs args );
  public delegate void ChatUserHandler( IChatSession sender, IWiredRedContact user );
  /// <summary>
  /// Unlike the other chat delegates, the sender here is a plain object and the session is the
  /// argument; IWiredRedService uses it for session start and end.
  /// </summary>
  public delegate void ChatSessionHandler( object sender, IChatSession sess );

  public interface IChatSession {
    event ChatTextHandler Text;
    event ChatFilesSentHandler FilesSent;
    event ChatFilesHandler Files;
    event ChatFileReceivedHandler FileReceived;
    event EventHandler FileReceivingFinished;
    event ChatUserHandler ParticipantAdded;
    event ChatUserHandler ParticipantRemoved;
    void AddParticipant( IWiredRedContact contact );
    void RemoveParticipant( IWiredRedContact contact, bool offline );
    void SendText( string text );
    void SendFiles( string[] filenames );
    void ReceiveFiles( string messageID, bool saveToDisk );
    void Close( bool offline );
    string SessionID { get; }
    bool InitiatedByMe { get; }
    bool ConnectToExistingChat { get; set; }
    bool FileTransferOnly { get; }
    string[] Filenames { get; set; }
    /// <summary>
    /// CanAddParticipant is a separate query, so callers can check it before calling
    /// AddParticipant.
    /// </summary>
    bool CanAddParticipant();
    IWiredRedContact[] Participants { get; }
    void HandleMessage( string messageID );
    IWiredRedContact Initiator { get; }
    void RecordMessage( string name, string message );
  }
}
