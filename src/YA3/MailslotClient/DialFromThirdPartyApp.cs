/*
 * Boots a singleton service whose Initialize creates a TSP handler and a third-party dial handler,
 * and whose Shutdown stops them together. Each handler inherits setup from the abstract base. That
 * setup looks up the offline service and the device for the configured default extension. It then
 * listens on its own named mailslot through a ClientCommandDispatcher. Each received message is
 * parsed into "Header: value" pairs and passed to the subclass's ProcessCommand. The dial handler
 * takes a "dial" command with a Token and moves the work to the main UI thread. There it checks
 * license, offline and busy state, then treats the token as a contact name or as a number to dial.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text.RegularExpressions;
using System.Security.Principal;

using SyriFen.Library;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Search.Engine;
using SyriFen.Telephony;
using SyriFen.YA3.Services.DialService;
using SyriFen.YA3.ContactResolver;
using SyriFen.YA3.IPC;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using App = SyriFen.Framework.App;

namespace SyriFen.YA3.MailslotClient
{
    /// <summary>
    /// Singleton service that implements IBootable
    /// </summary>
    [Bootable( BootableType.Service )]
    [Prerequisite( "SyriFen.Telephony.TelephonyService" )]
    [Prerequisite( "SyriFen.YA3.AppSettingsService" )]
    [Prerequisite("SyriFen.Framework.ActionListService")]
    [Prerequisite("SyriFen.Framework.OfflineService")]
    public class MailslotClientService : StandardService, IBootable
    {
        /// <summary>
        /// Filled only by Initialize, TSP handler first; Shutdown walks this list and then empties
        /// it.
        /// </summary>
        private List<IMailslotMessageHandler> handlers = new List<IMailslotMessageHandler>();

        private static MailslotClientService instance;

        // Hide the constructor
        private MailslotClientService()
        {
        }

        /// <summary>
        /// Return the singleton instance of <see cref="MailslotClientService"/>.  If it doesn't exist, it is created.
        /// </summary>
        public static MailslotClientService Instance
        {
            get
            {
                // Locking on the type object keeps concurrent first calls from each creating an
                // instance.
                lock ( typeof( MailslotClientService ) )
                {
                    if ( instance == null )
                    {
                        instance = new MailslotClientService();
                    }
                    return instance;
                }
            }
        }

        #region IService
        /// <summary>
        /// <see cref="SyriFen.Framework.IService.ID"/>
        /// </summary>
        public string ID
        {
            get { return ("Mailslot Client Service"); }
        }

        /// <summary>
        /// <see cref="SyriFen.BootStrapper.IBootable.Initialize"/>
        /// </summary>
        public void Initialize()
        {
            // Repeated Initialize calls return here, so a second set of handlers is never built.
            if (started)
                return;

            IMailslotMessageHandler handler;
            handler = new TSPHandler();
            handler.Initialize();
            handlers.Add( handler );

            handler = new ThirdPartyDialHandler();
            handler.Initialize();
            handlers.Add(handler);

            started = true;
        }

        /// <summary>
        /// <see cref="SyriFen.BootStrapper.IBootable.Shutdown"/>
        /// </summary>
        public void Shutdown()
        {
            if ( !started )
                return;

            foreach ( IMailslotMessageHandler handler in handlers )
            {
                handler.Shutdown();
            }

            // Clearing the list and resetting started lets a later Initialize build fresh
            // handlers.
            handlers.Clear();
            started = false;
        }
        #endregion

    }

    /// <summary>
    /// Subclasses supply the mailslot name and the handling of a parsed command; the base wires the
    /// dispatcher to them.
    /// </summary>
    public abstract class AbstractMailslotMessageHandler : IMailslotMessageHandler
    {
        /// <summary>
        /// These three fields stay null until Initialize runs.
        /// </summary>
        protected OfflineService offlinesrv;
        protected IDevice activeDevice;
        protected ClientCommandDispatcher dispatcher;

        public abstract string MailslotName { get; }

        /// <summary>
        /// Runs on the dispatcher's thread, so an implementation that touches UI must marshal, as
        /// ThirdPartyDialHandler does.
        /// </summary>
        protected abstract void ProcessCommand(IDictionary cmd);

        /// <summary>
        /// Raised by the dispatcher on a pool thread; the text comes with the event, so a command
        /// received meanwhile does not replace it.
        /// </summary>
        void OnPerform(object sender, EventArgs e)
        {
            ProcessCommand(Unpack(((ClientCommandDispatcher.CommandEventArgs)e).Command));
        }

        private class MessageHash : Hashtable
        {
            /// <summary>
            /// Case-insensitive keys let "command" and "Command" find the same entry.
            /// </summary>
            public MessageHash() : base(StringComparer.InvariantCultureIgnoreCase) { }
        }

        /// <summary>
        /// For "Command: dial\r\nToken: 5551234" this yields Command=dial and Token=5551234. Lines
        /// without ": " are skipped. A repeated header keeps its last value. The greedy first group
        /// splits at the last ": ", so "A: b: c" gives header "A: b".
        /// </summary>
        protected static IDictionary Unpack(string cmd)
        {
            IDictionary message = new MessageHash();
            // Client break down client request from sting message to message
            // Split line
            foreach (string line in Regex.Split(cmd, "\r?\n"))
            {
                // Find : 
                Match sm = Regex.Match(line, @"^(.*): (.*)$");
                if (sm.Success)
                {
                    // Extract header and value
                    string header = sm.Groups[1].Value;
                    string val = sm.Groups[2].Value;
                    // Put header into value into request hashtable
                    message[header] = val;
                }

            }
            return message;
        }

        /// <summary>
        /// Passes null through unchanged, so callers can test the result for null before using it.
        /// </summary>
        protected static string ToLower(string s)
        {
            if (s != null)
                s = s.ToLower();
            return s;
        }

        #region IMailslotMessageHandler

        public void Initialize()
        {
            offlinesrv = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);

            // Get the active device for the configured deffault extension
            ITelephonyService telsrv = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(Telephony.TelephonyService).FullName);
            AppSettingsService appsettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
            // The device is resolved once here and reused for every command this handler
            // processes.
            activeDevice = telsrv.GetSwitch(appsettings.SwitchIP).GetDevice(appsettings.DefaultExtension);

            // The subscription is made last, so OnPerform can only run after the fields above are
            // set.
            dispatcher = new ClientCommandDispatcher(MailslotName);
            dispatcher.Perform += new EventHandler(OnPerform);
        }

        public void Shutdown()
        {
            // The null check lets Shutdown run even if Initialize never created a dispatcher.
            if (dispatcher != null)
                dispatcher.Shutdown();
        }

        #endregion

    }

    public class ThirdPartyDialHandler : AbstractMailslotMessageHandler
    {
        /// <summary>
        /// Lets the token be handed to the main UI thread's Execute call.
        /// </summary>
        private delegate void DialDelegate(string token);

        private readonly string featurename;

        private readonly ContactsService contactsService;
        private readonly ActionListService actionListService;

        /// <summary>
        /// Two space-separated words, each starting with capitals, with at least one lowercase
        /// letter after the second word's capitals. "Jane Doe" matches; "Jane D" does not.
        /// </summary>
        private readonly string nameRegExp = @"^[A-Z]+[a-zA-Z]*\s[A-Z]+([a-z]|\u2019|\u2019s|u2018|u2018)+[a-zA-Z]*$";
        /// <summary>
        /// "555 1234" matches: the last group takes "55", "5", the space and "1234".
        /// </summary>
        private readonly string phoneRegExp = @"^((\+|\+\s)?\d{1,4}[-.\s]?)?((\(?\d{2,4}\)?|\(\d{1}\)\s?\d{1,4})[-.\s]?)?(\d{2}[\s]?\d{1,4}[-.\s]?\d{1,4})$";
        /// <summary>
        /// Deletes an extension marker and any whitespace before a digit, so "ext 1234" becomes
        /// "1234".
        /// </summary>
        private readonly string extPatten = @"(x|x.|ext|ext.|Ext|Ext.)\s*(?=\d)";
        /// <summary>
        /// Matches a bare internal extension such as "x1234" or "Ext 12345": a marker, optional
        /// whitespace, then 3 to 5 digits.
        /// </summary>
        private static readonly string inPhRegExp = @"^(x|x.|ext|ext.|Ext|Ext.)\s?\d{3,5}$";

        public ThirdPartyDialHandler()
        {
            // Missing services make the constructor throw, and MailslotClientService.Initialize
            // does not catch it.
            contactsService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
            if (contactsService == null)
            {
                throw new ApplicationException("ContactsService is required to support third party dial");
            }

            actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
            if (actionListService == null)
            {
                throw new ApplicationException("ActionListService is required to support third party dial");
            }

            // The localized feature name is shown in the license error.
            featurename = LocalizationHelper.LoadString("dialfromthirdparty", ResourceHelper.GetResourceManager());
        }


        public override string MailslotName
        {
            get
            {
                // SyriFen\\ThirdPartyDialHandler\\UserName\\<IP or Local>
                string userName = WindowsIdentity.GetCurrent().Name;
                // "DOMAIN\jsmith" becomes "jsmith". With no backslash, LastIndexOf gives -1, so
                // the whole name is kept.
                userName = userName.Substring(userName.LastIndexOf(@"\") + 1);
                // The user name is part of the slot name, so each Windows user gets a separate
                // mailslot.
                return @"SyriFen\\ThirdPartyDialHandler\\" + userName + @"\\Local";
            }
        }

        protected override void ProcessCommand(IDictionary cmd)
        {
            /// Expects the command containing a name or phone number, and optional description

            if (ToLower(cmd["Command"] as string) == null)
                return;

            // The null check above keeps this Equals call from failing. Commands other than "dial"
            // are ignored.
            if (ToLower(cmd["Command"] as string).Equals("dial"))
            {
                string token = cmd["Token"] as string;
                if (token == null || token == string.Empty)
                {
                    ErrorMessages.ShowInvalidError();
                    return;
                }
                // DialImp shows dialogs and runs actions, so it is queued to the main UI thread
                // rather than run on the dispatcher's thread.
                App.MainUIThread.Execute( new DialDelegate( DialImp ), new object[] { token } );
            }
        }

        private void DialImp(string token)
        {
            // The checks run in order: license, offline, then device busy. The first one that
            // fails shows its error and stops the dial.
            if ( !App.FeatureTable[(int)YAFeature.DialFromExternal].Enabled)
            {
                ErrorMessages.ShowLicenseError(featurename);
                return;
            }

            // check whether Offline
            if (offlinesrv.GetOffline())
            {
                ErrorMessages.ShowOfflineError();
                return;
            }
            if (!activeDevice.CanDial)
            {
                ErrorMessages.ShowBusyError();
                return;
            }
            // The name test comes first, so a token matching both patterns is treated as a name.
            if (Regex.IsMatch(token, nameRegExp))
            {
                // "Jane Doe" splits into {"Jane", "Doe"}, used below as first and last name.
                string[] nameTokens = token.Split(new char[] { ' ' });

                IContact[] theResult = null;
                try
                {
                    // A lookup exception is logged and then handled the same way as finding no
                    // contact.
                    theResult = contactsService.GetContactsByNameTokens(nameTokens, true);
                }
                catch (Exception ex)
                {
                    Log.LogException("ThirdPartyDialHandler", ex);
                }

                // No match offers a new personal contact prefilled with the two tokens. One match
                // is dialed directly. Several matches open a chooser.
                if (theResult == null || theResult.Length == 0)
                {
                    IContact theNewContact = new Contact(nameTokens[0], nameTokens[1]);
                    theNewContact.ContactType = ContactType.Personal;

                    // args[0] is IContact, Action add the contact 
                    actionListService.ExecuteAction("AddContactWithInitInfo", this, theNewContact);
                }
                else if (theResult.Length == 1)
                {
                    actionListService.ExecuteAction("DialContact", this, theResult[0]);
                }
                else
                {
                    ContactChooserDialog dialog = new ContactChooserDialog(theResult);
                    dialog.DialogClosed += new ContactChooserDialog.DialogClosedHandler(OnContactChooserDialogClosed);
                    // Setting TopMost while showing brings the dialog in front of the calling
                    // application; clearing it afterwards lets other windows cover it again.
                    dialog.TopMost = true;
                    dialog.Show();
                    dialog.TopMost = false;
                }
            }
            else if ( (Regex.IsMatch( token, phoneRegExp) && token.Length >= 6 ) ||
                      Regex.IsMatch( token, inPhRegExp ) )
            {
                DialService dialService = (DialService)App.ServiceRegistry.Lookup(typeof(DialService).FullName);
                IDialHandler dialHandler;
                // When PrepareToDial returns true, the user can edit the number, and the edited
                // text replaces EditedNumber.
                if ( dialService.PrepareToDial( RemoveBlanksExt( token ), out dialHandler ) )
                {
                    dialHandler.EditedNumber = dialService.ShowEditPhoneDialog( dialHandler.EditedNumber );
                }

                // An empty number, for example one cleared in the edit dialog, ends the request
                // without dialing.
                if ( dialHandler.EditedNumber.Length != 0 )
                {
                   actionListService.ExecuteAction( "SetQuickConnectDisplay", this, null, dialHandler, true );   
                   dialService.Dial( dialHandler );
                }
            }
            else
            {
                ErrorMessages.ShowInvalidError();
            }
        }

        private void OnContactChooserDialogClosed(object sender, IContact theSelectedContact)
        {
            ContactChooserDialog chooserdialog = (ContactChooserDialog)sender;
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            chooserdialog.DialogClosed -= new ContactChooserDialog.DialogClosedHandler(OnContactChooserDialogClosed);

            // With a null selection nothing is dialed, but the dialog is still closed and
            // disposed.
            if (theSelectedContact != null)
                actionListService.ExecuteAction("DialContact", this, theSelectedContact);

            chooserdialog.Close();
            chooserdialog.Dispose();
        }

        private string RemoveBlanksExt( string s )
        {
            // "x 1234" becomes "1234".
            return Regex.Replace( s, extPatten, String.Empty );
        }
    }
}
