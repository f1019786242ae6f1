using System;
using System.Windows.Forms;
using System.Resources;
using SyriFen.Controls;
using System.Text;
using SyriFen.Contacts ;
using SyriFen.Framework;
using SyriFen.MSN;
using SyriFen.Presence;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;
using SyriFen.Library;
using SyriFen.BootStrapper;
using ServiceRegistry = SyriFen.Framework.App.ServiceRegistry;

namespace SyriFen.YA3
{
        /// <summary>
        /// This class is used to generate the dial options on the MainWindow submenus
        /// like YA2000.
        /// </summary>
        internal class FavoriteMenuItem : MenuFormMenuItem, IComparable
        {
                /// <summary>
                /// The label of the favorite (aka Mobile).
                /// </summary>
                private readonly string favLabel;

                /// <summary>
                /// The value of the favorite (aka a phone number)
                /// </summary>
                internal readonly string favValue;

                /// <summary>
                /// The type of the favorite
                /// </summary>
                internal readonly FavoriteType favType;

                /// <summary>
                /// The contents of the favorite.  This is needed to calculate
                /// the account code, edit the number, verify the messenger
                /// connection, etc.
                /// </summary>
                private readonly IContact contact;

                /// <summary> Boolean that is set if this item is disposed. </summary>
                private bool disposed;

                /// <summary> Resource manager for the current host assembly. </summary>
                private readonly ResourceManager resourceManager ;

                private AppSettingsService appsettings;

                /// <summary>
                /// Constructor.
                /// </summary>
                /// <param name="favLabel"> </param>
                /// <param name="favValue"> </param>
                /// <param name="favType"></param>
                /// <param name="contact"></param>
                /// <param name="menuForm"> </param>
                public FavoriteMenuItem(string favLabel, string favValue, FavoriteType favType, IContact contact, MenuForm menuForm) : base( menuForm )
                {
                        // The settings service keeps a reference to this item through the Changed
                        // subscription until Dispose removes it. Items that are never disposed
                        // keep receiving label rebuilds.
                        appsettings = (AppSettingsService) ServiceRegistry.Lookup( typeof(AppSettingsService).FullName );
                        appsettings.Changed += new AppSettingsService.AppSettingsChangedEventHandler( onAppSettingsChanged );

                        resourceManager = ResourceHelper.GetResourceManager();

                        this.favLabel = favLabel;
                        this.favValue = favValue;
                        this.favType = favType;
                        this.contact = contact;

                        // Empty items are disabled placeholders that show the label unchanged.
                        // They get no Click handler but still receive the context menu.
                        if (this.favType == FavoriteType.Empty)
                        {
                                // Something like (empty) or (online) or (offline) or (typing) or whatever.
                                base.Text = favLabel;
                                base.Enabled = false;
                        }
                        else
                        {
                                // Get the display name from the settings service.
                                base.Text = BuildFavoriteLabel(contact, favLabel, favValue);
                                Click += new EventHandler(OnFavoriteMenuItemClick);
                        }

                        // Initialize context sensitive menu
                        InitializeContextMenu(menuForm);
                }

                private void InitializeContextMenu(MenuForm menuForm)
                {
                        // set up context menu
                        ContextMenu con = new ContextMenu();

                        // append Remove menu
                        MenuFormMenuItem mnuRemove = new MenuFormMenuItem(LocalizationHelper.LoadString("remove", resourceManager), menuForm);
                        con.MenuItems.Add(mnuRemove);
                        mnuRemove.Click += new EventHandler(OnDeleteMenuItemClick);

                        // append Edit menu
                        MenuFormMenuItem mnuEdit = new MenuFormMenuItem(LocalizationHelper.LoadString("edit", resourceManager), menuForm);
                        con.MenuItems.Add(mnuEdit);
                        mnuEdit.Click += new EventHandler(OnEditMenuItemClick);

                        // Remove and Edit are attached to every item, including Empty
                        // placeholders.
                        ContextMenu = con;
                }

                private static string BuildFavoriteLabel (IContact c, string label, string val)
                {
                        // During shutdown the label is left empty and no service lookup is
                        // attempted.
                        if (FastBootManager.Instance.IsShuttingDown)
                        {
                                return string.Empty;
                        }

                        ContactDisplaySettingsService cds = (ContactDisplaySettingsService)ServiceRegistry.Lookup (typeof (ContactDisplaySettingsService).FullName);
                        if (cds == null)
                        {
                                // A missing display-settings service is treated as fatal when
                                // building a label, including label rebuilds from settings-change
                                // events.
                                throw new ApplicationException("MainWindow Lookup of ContactDisplaySettingService failed");
                        }
                        // The label has the form "<display name> (<label>: <value>)". For example,
                        // "Ann Lee (Mobile: 5551234)".
                        StringBuilder b = new StringBuilder (64);
                        b.Append (cds.DisplayName(c));
                        b.Append (" (");
                        b.Append (label);
                        b.Append (": ");
                        b.Append (val);
                        b.Append (")");
                        return b.ToString();
                }

                /// <summary>
                /// Called when a favorite is clicked on by the user.
                /// </summary>
                /// <remarks>
                /// </remarks>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void OnFavoriteMenuItemClick (object sender, EventArgs e)
                {
                        ActionListService actionListService = (ActionListService)ServiceRegistry.Lookup (typeof (ActionListService).FullName);

                        if (this.favType == FavoriteType.PhoneNumber)
                        {
                                // A null or empty number makes the click do nothing.
                                if (favValue != null && favValue.Length > 0)
                                {
                                        SyriFen.YA3.Services.DialService.DialService dialService = (SyriFen.YA3.Services.DialService.DialService)ServiceRegistry.Lookup (typeof (SyriFen.YA3.Services.DialService.DialService).FullName);
                                        IDialHandler dl;

                                        // The edit dialog is shown only when PrepareToDial returns
                                        // true, and the edited number replaces the handler's
                                        // number. Dial runs either way.
                                        if (dialService.PrepareToDial (contact, SearchPhone(), out dl) == true)
                                        {
                                                dl.EditedNumber = dialService.ShowEditPhoneDialog (dl.EditedNumber);
                                        }
                                        dialService.Dial (dl);
                                }
                        }
                        else if (this.favType == FavoriteType.InstantMessengerMSN || this.favType == FavoriteType.InstantMessengerLCS)
                        {
                                // Handle the HID URL differently
                                IMSNMessengerService msnMsgService = (IMSNMessengerService)ServiceRegistry.Lookup (typeof(MSNMessengerService).FullName);
                                // The login name is resolved against the provider that matches the
                                // favourite kind. If no presence contact is found, the click does
                                // nothing.
                                IPresenceContact c = msnMsgService.GetContactByPresenceInfo (favValue, (this.favType == FavoriteType.InstantMessengerMSN)?PresenceProvider.MSN:PresenceProvider.LCS );
                                if (c != null)
                                {
                                        // this.favValue contacts the person's login ID.  Before the person can be chatted
                                        // with, their PresenceContact object must be obtained.  Use the Chat command to
                                        // accomplish this.
                                        actionListService.ExecuteAction ("ChatMessengerContact", this, new object[] { c });
                                }
                        }
                        else if (this.favType == FavoriteType.EmailAddress )
                        {
                                // A null or empty address makes the click do nothing.
                                if (favValue != null && favValue.Length > 0)
                                {
                                        actionListService.ExecuteAction ("LaunchEmail", this, new object[] { favValue } );
                                }
                        }
                }

                /// <summary>
                /// Called when the context menu "Remove" sub item is clicked.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void OnDeleteMenuItemClick(object sender, EventArgs e)
                {
                        // The owner form is activated before the contact is changed and saved.
                        if (MenuForm != null && MenuForm.Owner != null)
                        {
                                MenuForm.Owner.Activate();
                        }

                        ContactsService cs = (ContactsService)ServiceRegistry.Lookup (typeof (ContactsService).FullName);
                        switch (this.favType)
                        {
                                case FavoriteType.PhoneNumber:
                                {
                                        // Search the contacts for a pair of label/value that match.  If match is found,
                                        // turn off the favorite flag.
                                        IPhone p = SearchPhone();
                                        // This clears the flag on the phone whose label and
                                        // number-plus-account-code match this favourite.
                                        if (p != null)
                                        {
                                                p.Favorite = false;
                                        }
                                        break;
                                }
                                case FavoriteType.EmailAddress:
                                {
                                        IEmail[] emails = contact.Emails;
                                        for (int i = 0 ; i < emails.Length ; i++)
                                        {
                                                // Search the contacts for a pair of label/value that match.  If match is found,
                                                // turn off the favorite flag.  Then break from the loop
                                                if (favLabel == emails[i].Label && favValue == emails[i].Email)
                                                {
                                                        // Only the first e-mail entry matching both label
                                                        // and address is cleared.
                                                        contact.Emails[i].Favorite = false;
                                                        break;  // Out of for()
                                                }
                                        }
                                        break;
                                }
                                case FavoriteType.InstantMessengerMSN:
                                case FavoriteType.InstantMessengerLCS:
                                {
                                        IPresenceContact[] messengers = contact.Messengers;
                                        for (int i = 0 ; i < messengers.Length ; i++)
                                        {
                                                if (contact.Messengers[i].Favorite == true)
                                                {
                                                        // An MSN favourite only matches messengers from the
                                                        // MSN provider. An LCS favourite matches any
                                                        // messenger whose provider is not MSN.
                                                        if ( (favType == FavoriteType.InstantMessengerMSN) && (messengers [i].PresenceProvider != PresenceProvider.MSN) )
                                                        {
                                                                //continue to check other IMs to remove the faovrites.
                                                                continue;
                                                        }
                                                        else if ( (favType == FavoriteType.InstantMessengerLCS) && (messengers [i].PresenceProvider == PresenceProvider.MSN) )
                                                        {
                                                                //continue to check other IMs to remove the faovrites.
                                                                continue;
                                                        }
                                                        // If MSN machines don't match, that's not what we're looking for
                                                        // Search the contacts for a pair of label/value that match.  If match is found,
                                                        // turn off the favorite flag.  Then break from the loop

                                                        if (favLabel == messengers[i].Label && favValue == messengers[i].LoginName)
                                                        {
                                                                // Only the first messenger that is marked favourite
                                                                // and matches provider, label and login name is
                                                                // cleared.
                                                                contact.Messengers[i].Favorite = false;
                                                                break;  // Out of for()
                                                        }
                                                }
                                        }
                                        break;
                                }
                        }

                        // The contact is saved even when no matching entry was found.
                        cs.UpdateContact (contact);
                }

                /// <summary>
                /// Called when the context menu "Edit" sub item is clicked.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void OnEditMenuItemClick(object sender, EventArgs e)
                {
                        ActionListService actionListService = (ActionListService)ServiceRegistry.Lookup (typeof (ActionListService).FullName);
                        // The contact itself is passed to the EditContact action, not the
                        // favourite's label or value.
                        actionListService.ExecuteAction ("EditContact", this, new object[] { contact } );
                }

                /// <summary>
                /// Called when a force display settings change event occurs.  Rebuilds the
                /// menu item based on the new name parts.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="args"></param>
                private void onAppSettingsChanged (object sender, AppSettingsChangedEventArgs args)
                {
                        // Placeholders keep their raw label on settings changes, so they never go
                        // through the display-name lookup.
                        if (this.favType == FavoriteType.Empty)
                        {
                                // Something like (empty) or (online) or (offline) or (typing) or whatever.
                                base.Text = favLabel;
                                return;
                        }
                        base.Text = BuildFavoriteLabel (contact, favLabel, favValue);
                }

                /// <summary>
                /// Disposes of this instance.
                /// </summary>
                /// <param name="disposing"> True if treat as public dispose</param>
                protected override void Dispose (bool disposing)
                {
                        // The guard makes repeated Dispose calls skip the unhooking. base.Dispose
                        // still runs on every call.
                        if (!disposed)
                        {
                                disposed = true;
                                // Empty items never hooked Click. Removing a delegate that was
                                // never added leaves the event unchanged.
                                Click -= new EventHandler(OnFavoriteMenuItemClick);
                                if (appsettings != null)
                                {
                                        // A new delegate over the same instance and method
                                        // compares equal, so it removes the one added in the
                                        // constructor.
                                        appsettings.Changed -= new AppSettingsService.AppSettingsChangedEventHandler (onAppSettingsChanged);
                                        appsettings = null;
                                }
                        }

                        base.Dispose(disposing);
                }

                /// <summary>
                /// Returns the IPhone specified by the favorite.  This has to be
                /// constructed in the different fingerprint in order to search.
                /// </summary>
                /// <returns> The phone that this favorite maps to or null </returns>
                private IPhone SearchPhone ()
                {
                        IPhone[] phones = contact.Phones;
                        // Phones are checked in order, and the first match on both label and
                        // combined number wins. Null is returned when nothing matches.
                        for (int i = 0 ; i < phones.Length ; i++)
                        {
                                string numberCode = phones[i].Number;

                                // Legacy code used the first account code, if any.
                                if (phones[i].AccountCodes != null && phones[i].AccountCodes.Length > 0 && phones[i].AccountCodes[0].Number.Length > 0)
                                {
                                        // The stored favourite value is the number with the first
                                        // account code appended, so matching must rebuild it the
                                        // same way. For example, number "5551234" with first
                                        // account code "99" gives "555123499". A phone whose first
                                        // account code is empty is matched on its bare number.
                                        numberCode += phones[i].AccountCodes[0].Number;
                                }
                                if (favLabel == phones[i].Label && favValue == numberCode)
                                {
                                        return phones[i];
                                }
                        }
                        return null;
                }

                /// <summary>
                /// Compares two FavoriteMenuItems agaist each other.  This is used
                /// for the auto-sorting of the submenus.
                /// </summary>
                /// <param name="obj">The other FavoriteMenuItem to compare against.</param>
                /// <returns></returns>
                public int CompareTo(object obj)
                {
                        FavoriteMenuItem item = obj as FavoriteMenuItem;
                        if (item == null)
                        {
                                // A null argument or one of another type throws rather than
                                // comparing.
                                throw new ArgumentException ("Object is not a FavoriteMenuItem");
                        }

                        // Items are ordered by last, first and middle name, then by kind, then by
                        // label, then by value. Zero is returned only when all of these are equal.
                        if (contact.LastName.CompareTo(item.contact.LastName) != 0)
                                return contact.LastName.CompareTo(item.contact.LastName);
                        if (contact.FirstName.CompareTo(item.contact.FirstName) != 0)
                                return contact.FirstName.CompareTo(item.contact.FirstName);
                        if (contact.MiddleName.CompareTo(item.contact.MiddleName) != 0)
                                return contact.MiddleName.CompareTo(item.contact.MiddleName);

                        // Sort favorite type: IM, Email, Phone
                        if (favType != item.favType)
                        {
                                // Ascending order by kind is: other kinds first, then
                                // EmailAddress, then InstantMessengerMSN, then InstantMessengerLCS
                                // last.
                                if (favType == FavoriteType.InstantMessengerLCS)
                                        return 1;
                                if (item.favType == FavoriteType.InstantMessengerLCS)
                                        return -1;
                                if (favType == FavoriteType.InstantMessengerMSN)
                                        return 1;
                                if (item.favType == FavoriteType.InstantMessengerMSN)
                                        return -1;
                                if (favType == FavoriteType.EmailAddress)
                                        return 1;
                                return -1;
                        }

                        // Sort by label type
                        if (favLabel.CompareTo(item.favLabel) != 0)
                                return favLabel.CompareTo(item.favLabel);

                        // Sort by value type
                        if (favValue.CompareTo (item.favValue) != 0)
                                return favValue.CompareTo (item.favValue);

                        return 0;
                }

                /// <summary>
                /// The input disable has changed.  Update the items that need it.
                /// </summary>
                public void UpdateEnable()
                {
                        // If it's a MSN or LCS item, then then base it on the presence data
                        if (favType == FavoriteType.InstantMessengerMSN || favType == FavoriteType.InstantMessengerLCS)
                        {
                                // LCS favourites are looked up under the BCS presence provider,
                                // the same mapping the click handler uses.
                                PresenceProvider p = (favType == FavoriteType.InstantMessengerMSN ? PresenceProvider.MSN : PresenceProvider.LCS);
                                IMSNMessengerService msnMsgService = (IMSNMessengerService)ServiceRegistry.Lookup (typeof (MSNMessengerService).FullName);
                                // The item starts disabled and is enabled only when the provider
                                // is online and the login resolves to a presence contact. Items of
                                // other kinds keep their current Enabled state.
                                Enabled = false;

                                // The online check needs the concrete MSNMessengerService. Any
                                // other implementation leaves the item disabled.
                                MSNMessengerService msn = msnMsgService as MSNMessengerService;
                                if (msn != null && msn.PresenceProviderIsOnline (p))
                                {
                                        IPresenceContact c = msnMsgService.GetContactByPresenceInfo (favValue, p);

                                        if (c != null)
                                        {
                                                Enabled = true;
                                        }
                                }
                        }
                }
        }
}
