/*
 * Defines the contract of a presence and chat client built on IPresenceService. Login takes a UID,
 * server address, port and display name. ConnectProgress and ConnectComplete report the connection
 * attempt, with a success flag and error text. Disconnect and the Disconnected event end it.
 * Status can be requested or subscribed per contact or requested for all. Chat and file-transfer
 * sessions are created for a set of contacts and announced through ChatSessionStarted and
 * ChatSessionEnded.
 */
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Contacts;

namespace SyriFen.Presence.WiredRedService {
  /// <summary>
  /// Success is passed as a bool argument rather than inside an EventArgs object, so handlers get
  /// the flag and account text directly.
  /// </summary>
  public delegate void AccountRegisteredHandler( object sender, bool succeeded, string account );
  public delegate void CommsErrorHandler( object sender, string message );
  public delegate void ConnectCompleteHandler( object sender, bool succeeded, string error );
  public delegate void ConnectProgressHandler( object sender, string message );
  public delegate void DisconnectedHandler( object sender );
  public delegate void PasswordChangeHandler( object sender, string password );

  public interface IWiredRedService : IPresenceService {
    event DisconnectedHandler Disconnected;
    event CommsErrorHandler CommsError;
    event PasswordChangeHandler PasswordChanged;
    event ChatSessionHandler ChatSessionStarted;
    event ChatSessionHandler ChatSessionEnded;
    event StatusChangeHandler ContactStatusChanged;
    event StatusChangeHandler MyStatusChanged;
    event ConnectProgressHandler ConnectProgress;
    event ConnectCompleteHandler ConnectComplete;
    event AccountRegisteredHandler AccountRegistered;
    bool AutoStatus { get; set; }
    bool Connected { get; }
    /// <summary>
    /// TelephonyStatusImages is a WinForms ImageList, which ties implementations of this interface
    /// to System.Windows.Forms.
    /// </summary>
    ImageList TelephonyStatusImages { get; }
    Image GetTelephonyStatusImage( IWiredRedContact c );
    string GetTelephonyStatusString( IWiredRedContact c );
    IWiredRedContact GetContactByUID( string uid );
    bool SubscribeForStatus( IWiredRedContact c );
    bool Login( string uid, string serverIP, int port, string displayName );
    void Disconnect();
    void RequestStatusFor( IWiredRedContact c );
    bool RequestStatusForAll();
    string CreateUID();
    bool ChatFeatureEnabled { get; set; }
    /// <summary>
    /// Both session creators return only a bool, so a caller gets the IChatSession object from the
    /// ChatSessionStarted event rather than from the return value.
    /// </summary>
    bool CreateChatSession( IWiredRedContact[] contacts );
    bool CreateFileTransferSession( IWiredRedContact[] contacts, string[] filenames );
    bool SetStatusMessage( string s );
    bool SetStatus( PresenceStatus newStatus );
    void ResetService();
    /// <summary>
    /// This setter addresses a user by UID string rather than by an IWiredRedContact, so it needs
    /// no contact object.
    /// </summary>
    bool SetTelephonyStatusForUser( string uid, TelephonyStatus status, string displayName );
    IPresenceContact GetLocalContact();
    IPresenceContact GetContactByLoginName( string name );
  }
}
