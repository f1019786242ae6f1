/*
 * Keeps one process-wide advisory status (one of NumOfMessages user-defined text messages, an
 * Outlook-calendar-driven status, or none) and notifies subscribers whenever it is set. The
 * service owns a single AdvisoryMessageHolder guarded by its own monitor. Each SetAdvisory
 * overload edits that holder and ends in ApplyChanges, which moves the OutlookAdvisoryManager
 * subscription when the type changes and raises Changed. The holder's property setters keep its
 * type and active message consistent, and SanityAdvisoryInfo normalizes whole holders that come
 * from storage or from callers. IBootable.Initialize loads the holder and must run before any
 * member that reads it; Shutdown stores it back. ParseMessage turns the raw Outlook status string
 * into localized text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using SyriFen.BootStrapper;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.Library;
using SyriFen.Text;


namespace SyriFen.YA3
{
    /// <summary>
    /// Initialize looks up the store and offline services in the service registry, so both must be
    /// registered before this service boots.
    /// </summary>
    [Prerequisite("SyriFen.Framework.OfflineService")]
    [Prerequisite("SyriFen.Framework.ActionListService")]
    [Prerequisite("SyriFen.Framework.StoreService")]
    [Bootable(BootableType.Service)]
    public class AdvisoryMessageService : Framework.StandardService, IBootable
    {
        /// <summary>
        /// Number of user-defined message slots; SanityAdvisoryInfo and Initialize always build
        /// lists of exactly this length.
        /// </summary>
        public const int NumOfMessages = 4;
        /// <summary>
        /// Upper bound in characters for every stored or active text message; longer text is passed
        /// through StringTools.LeftString with this value.
        /// </summary>
        private const int maxLength = 128;
        public int MaxMessageLength
        {
            get { return maxLength; }
        }

        #region Singleton

        /// <summary>
        /// Set lazily by Instance and cleared by Shutdown, so the next Instance call after a
        /// shutdown yields a new object whose holder is null until Initialize runs again.
        /// </summary>
        private static AdvisoryMessageService instance;
        
        // Prevent outside instantiation
        private AdvisoryMessageService()
        {}

        public static AdvisoryMessageService Instance
        {
            get
            {
                // Locks on the type object rather than on an instance, because no instance may
                // exist yet when this runs.
                lock (typeof(AdvisoryMessageService))
                {
                    instance = instance ?? new AdvisoryMessageService();
                }
                return instance;
            }
        }

        #endregion

        #region State

        private Framework.StoreService storeService;
        private Framework.OfflineService offlineService;
        /// <summary>
        /// Null until IBootable.Initialize runs. Every read and write of it in the public methods
        /// happens inside lock (this).
        /// </summary>
        private AdvisoryMessageHolder holder;
        
        /// <summary>
        /// Assigned in Initialize; ParseMessage needs it to load localized strings.
        /// </summary>
        private ResourceManager rm;

        #endregion

        #region Change event

        public delegate void AdvisoryMessageChangedEventHandler(object sender, AdvisoryMessageChangedEventArgs args);

        /// <summary>
        /// Backing delegate for Changed; OnChanged hands it to Events.FireAsync.
        /// </summary>
        private AdvisoryMessageChangedEventHandler cp;

        public event AdvisoryMessageChangedEventHandler Changed
        {
            // For instance members, Synchronized takes the monitor of this, so subscribing uses
            // the same lock as the holder updates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { cp += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { cp -= value; }
        }

        #endregion


        /// <summary>
        /// Get the current advisory
        /// </summary>
        public string GetActiveMessage()
        {
            lock (this)
            {
                // For the OutlookCalendar type the holder's getter builds the value from
                // OutlookAdvisoryManager, so the result is the raw prefixed string, not display
                // text; pass it through ParseMessage to show it.
                if (holder.Type == AdvisoryType.OutlookCalendar)
                {
                    return holder.ActiveMessage;
                }
                else
                {
                    return holder.ActiveMessage;
                }
            }
        }

        /// <summary>
        /// Get the current advisory.
        /// </summary>
        public AdvisoryMessageHolder GetAdvisoryInfo()
        {
            lock (this)
            {
                // Returns a copy, so a caller may edit the result freely and later hand it back to
                // SetAdvisory(AdvisoryMessageHolder).
                return (AdvisoryMessageHolder) holder.Clone();
            }
        }
        
        /// <summary>
        /// Set the advisory type.
        /// </summary>
        /// <param name="type">the new advisory type</param>
        public void SetAdvisory(AdvisoryType type)
        {
            lock (this)
            {
                // Setting the current type again returns early and raises no Changed event.
                if (type == holder.Type)
                {
                    return;
                }

                AdvisoryType oldType = holder.Type;

                // The holder's Type setter ignores TextBased, so the text-based type is reached by
                // assigning ActiveMessage, whose setter switches the type. If every slot is empty,
                // the type stays as it was, but ApplyChanges still raises Changed.
                if (type == AdvisoryType.TextBased)
                {
                    // Set the active message to the first available message
                    for (int i = 0; i < holder.AdvisoryMessages.Count; i++)
                    {
                        if (holder.AdvisoryMessages[i] != String.Empty)
                        {
                            holder.ActiveMessage = holder.AdvisoryMessages[i];
                            break;
                        }
                    }
                }
                else
                {
                    // For NoAdvisory and OutlookCalendar the setter also clears the stored active
                    // message.
                    holder.Type = type;
                }

                // Given the old type, so ApplyChanges can tell whether the Outlook subscription
                // must be added or removed.
                ApplyChanges(oldType);
            }
        }

        /// <summary>
        /// Set the active text-based advisory. If the current advisory type is not text-based,
        /// it will be set as such.
        /// </summary>
        /// <param name="activeMessage">the active advisory message</param>
        public void SetAdvisory(string activeMessage)
        {
            lock (this)
            {
                // For an Outlook-type holder the comparison is against the prefixed Outlook
                // string, so plain text normally passes this check.
                if (activeMessage == holder.ActiveMessage)
                {
                    return;
                }

                AdvisoryType existing = holder.Type;

                // Trancate the message if necessary
                if (activeMessage != null && activeMessage.Length > MaxMessageLength)
                {
                    // Truncation happens before the holder's setter runs, so the setter files the
                    // shortened text into the message slots.
                    activeMessage = StringTools.LeftString(activeMessage, MaxMessageLength);
                }

                // Set the active advisory
                holder.ActiveMessage = activeMessage;

                ApplyChanges(existing);
            }
        }

        /// <summary>
        /// Set the advisory information.
        /// </summary>
        /// <param name="theAdvisory">an advisory holder object</param>
        public void SetAdvisory(AdvisoryMessageHolder theAdvisory)
        {
            lock (this)
            {
                if (theAdvisory == null)
                {
                    return;
                }
                
                // An identical holder causes neither a swap nor a Changed event.
                if (SameAsService(theAdvisory))
                {
                    return;
                }

                AdvisoryType existing = holder.Type;

                // Stores a clone so later edits by the caller cannot reach the service's state.
                // The clone is then normalized, because the caller's holder may have any number of
                // slots, null entries or over-long text.
                holder = (AdvisoryMessageHolder) theAdvisory.Clone();
                SanityAdvisoryInfo(ref holder);
                ApplyChanges(existing);
            }
        }

        /// <summary>
        /// Determines if the given advisory data is the same as the service data.
        /// </summary>
        /// <param name="comparedHolder">the holder to compare</param>
        /// <returns>true if it's the same, false if not</returns>
        public bool SameAsService(AdvisoryMessageHolder comparedHolder)
        {
            lock (this)
            {
                if (comparedHolder == null)
                {
                    return false;
                }

                if (this.holder.Type != comparedHolder.Type)
                {
                    return false;
                }

                // Counts are compared first, so the index loop below never reads past either list.
                if (comparedHolder.AdvisoryMessages.Count != this.holder.AdvisoryMessages.Count)
                {
                    return false;
                }

                for (int i = 0; i < comparedHolder.AdvisoryMessages.Count; i++)
                {
                    if (this.holder.AdvisoryMessages[i] != comparedHolder.AdvisoryMessages[i])
                    {
                        return false;
                    }
                }

                // Uses the ActiveMessage getter on both sides, so two Outlook-type holders compare
                // by the prefixed Outlook string.
                return this.holder.ActiveMessage == comparedHolder.ActiveMessage;
            }
        }

        /// <summary>
        /// Parses advisory messages.
        /// </summary>
        /// <param name="message">the unparsed message</param>
        /// <returns>the parsed message</returns>
        public string ParseMessage(string message)
        {
            // Null, empty and whitespace-only input all give String.Empty.
            if ((message == null) || (message.Trim().Length == 0))
            {
                return String.Empty;
            }

            // Text without the Outlook prefix is user text and falls through to be returned
            // unchanged.
            if (message.StartsWith(AdvisoryMessageHolder.OutlookAdvisoryPrefix))
            {
                // See if there is a status change
                string[] parts = message.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);

                // The split allows at most three parts, so a third part keeps any spaces in its
                // remainder. For example "OLA^^ Busy 3:00 PM" gives ["OLA^^", "Busy", "3:00 PM"].
                // A prefix followed by nothing gives one part and the message is returned as is.
                if (parts.Length == 2)
                {
                    // Check for error constants
                    if (parts[1].Equals("retrieveadvisory"))
                    {
                        return SyriFen.Library.LocalizationHelper.LoadString("retrieveadvisory", rm);
                    }
                    else if (parts[1].Equals("calendarnotavailable"))
                    {
                        return SyriFen.Library.LocalizationHelper.LoadString("calendarnotavailable", rm);
                    }
                }

                if (parts.Length == 3)
                {
                    // Try to parse the time
                    try
                    {
                        // DateTime.Parse yields an Unspecified kind for text without a zone, and
                        // ToLocalTime treats that as UTC before converting.
                        DateTime until = DateTime.Parse(parts[2], CultureInfo.InvariantCulture).ToLocalTime();

                        // An end time at or before now means the status has expired, so no
                        // advisory is shown.
                        if (until.CompareTo(DateTime.Now) <= 0)
                        {
                            return String.Empty;
                        }

                        // Determine the appropriate string
                        string advisory;
                        switch (parts[1])
                        {
                            case "Busy":
                                advisory = SyriFen.Library.LocalizationHelper.LoadString("messengerbusy", rm);
                                break;
                            case "Free":
                                advisory = SyriFen.Library.LocalizationHelper.LoadString("free", rm);
                                break;
                            case "OutOfOffice":
                                advisory = SyriFen.Library.LocalizationHelper.LoadString("outofoffice", rm);
                                break;
                            case "Tentative":
                                advisory = SyriFen.Library.LocalizationHelper.LoadString("tentative", rm);
                                break;
                            default:
                                // An unknown status word returns the raw message, not localized
                                // text.
                                return message;
                        }

                        // An end time at or after the start of tomorrow is shown as lasting all
                        // day. Earlier end times are shown as "until" plus the local short time.
                        if (until.CompareTo(DateTime.Today.AddDays(1)) >= 0)
                        {
                            return advisory + " " + SyriFen.Library.LocalizationHelper.LoadString("today", rm);
                        }
                        else
                        {
                            return advisory + " " + SyriFen.Library.LocalizationHelper.LoadString("until", rm) + " " + until.ToShortTimeString();
                        }
                    }
                    catch (Exception) { }
                }
            }

            return message;
        }


        private void OnChanged(AdvisoryMessageChangedEventArgs args)
        {
            // Every change, including the Outlook updates relayed by OnAdvisoryUpdated, is
            // announced through this one call.
            Events.FireAsync(cp, this, args);
        }

        /// <summary>
        /// Sanity check the advisory holder.
        /// </summary>
        /// <param name="holder">the advisory holder</param>
        private void SanityAdvisoryInfo(ref AdvisoryMessageHolder holder)
        {
            // Read before the rebuild so that the text-based check below can downgrade it.
            AdvisoryType type = holder.Type;

            // Check the number of advisories supported
            List<string> advisoryMessages = new List<string>(NumOfMessages);

            int cnt = 0;
            // The loop always runs NumOfMessages times and cnt always equals i. Source entries
            // beyond the limit are dropped, and missing, null or empty ones become String.Empty.
            // For example ["Lunch", null, "", "Meeting", "Extra"] becomes ["Lunch", "", "",
            // "Meeting"].
            for (int i = 0; i < NumOfMessages; i++)
            {
                if ((cnt < holder.AdvisoryMessages.Count) &&
                    (holder.AdvisoryMessages[cnt] != null) &&
                    (holder.AdvisoryMessages[cnt].Length > 0))
                {
                    // Trancate advisory message if necessary
                    // if the messages is too long.
                    advisoryMessages.Add(StringTools.LeftString(holder.AdvisoryMessages[cnt], MaxMessageLength));
                }
                else
                {
                    advisoryMessages.Add(String.Empty);
                }
                
                cnt++;
            }

            // Check the active advisory
            String activeMessage = String.Empty;
            // Only a text-based holder keeps an active message; for every other type it becomes
            // String.Empty.
            if (type == AdvisoryType.TextBased)
            {
                activeMessage = holder.ActiveMessage ?? String.Empty;
                if (activeMessage.Length > MaxMessageLength)
                {
                    // Trancate advisory message if necessary
                    activeMessage = StringTools.LeftString(activeMessage, MaxMessageLength);
                }
                
                // An active text that is not among the normalized slots makes the holder fall back
                // to no advisory. In the example above, an active "Extra" would give NoAdvisory
                // with "".
                if (!advisoryMessages.Contains(activeMessage))
                {
                    type = AdvisoryType.NoAdvisory;
                    activeMessage = String.Empty;
                }
            }

            // Built with the constructor, which bypasses the property setters, so the values
            // checked above are stored exactly as they are.
            holder = new AdvisoryMessageHolder(type, advisoryMessages, activeMessage);
        }

        /// <summary>
        /// Apply changes to the advisory service.
        /// </summary>
        /// <param name="existing">the existing advisory type</param>
        private void ApplyChanges(AdvisoryType existing)
        {
            // The Outlook subscription is only touched when the type actually changed.
            if (existing != holder.Type)
            {
                // Register to Outlook advisory manager
                if (holder.Type == AdvisoryType.OutlookCalendar && !offlineService.GetOffline())
                {
                    OutlookAdvisoryManager.Instance.AdvisoryUpdated += new EventHandler(OnAdvisoryUpdated);
                }
                if (existing == AdvisoryType.OutlookCalendar)
                {
                    // Removing a new delegate works because delegates compare equal by target and
                    // method.
                    OutlookAdvisoryManager.Instance.AdvisoryUpdated -= new EventHandler(OnAdvisoryUpdated);
                }
            }

            // Raised on every call, whether or not the type changed.
            OnChanged(new AdvisoryMessageChangedEventArgs(holder.ActiveMessage));
        }

        private void OnAdvisoryUpdated(object sender, EventArgs e)
        {
            // The getter reads the current Outlook status at this moment, so subscribers receive
            // the updated prefixed string.
            OnChanged(new AdvisoryMessageChangedEventArgs(holder.ActiveMessage));
        }

        #region IBootable Members

        void IBootable.Initialize()
        {
            lock (this)
            {
                // The flag makes repeated Initialize calls do nothing until Shutdown clears it.
                if (!started)
                {
                    // Get the necessary services
                    storeService = (Framework.StoreService)Framework.App.ServiceRegistry.Lookup(typeof(Framework.StoreService).FullName);
                    offlineService = (Framework.OfflineService)Framework.App.ServiceRegistry.Lookup(typeof(Framework.OfflineService).FullName);

                    // Load the persisted advisory object.
                    // If it does not exist, create a new one.
                    holder = storeService[this.GetType().FullName] as AdvisoryMessageHolder;

                    if (holder != null)
                    {
                        // Stored data is normalized in case it holds a different slot count or
                        // over-long text.
                        SanityAdvisoryInfo(ref holder);
                    }
                    else
                    {
                        // Create advisory indicators for the user defined indicators
                        List<string> advisoryMessages = new List<string>(NumOfMessages);
                        for (int i = 0; i < NumOfMessages; i++)
                        {
                            advisoryMessages.Add(String.Empty);
                        }

                        // Create the holder
                        holder = new AdvisoryMessageHolder(AdvisoryType.NoAdvisory, advisoryMessages, String.Empty);
                    }

                    // Register to outlook advisory manager
                    if (holder.Type == AdvisoryType.OutlookCalendar)
                    {
                        // Check for offline
                        if (!offlineService.GetOffline())
                        {
                            OutlookAdvisoryManager.Instance.AdvisoryUpdated += new EventHandler(OnAdvisoryUpdated);
                        }
                    }

                    // Listen for changes to the offline state
                    offlineService.Change += new Framework.OfflineService.OfflineChanged(OnOfflineServiceChange);

                    // Set-up resource manager for generating advisory messages
                    rm = ResourceHelper.GetResourceManager();

                    // Add this service to the registry
                    Framework.App.ServiceRegistry.Add(this.GetType().FullName, this);

                    started = true;
                }
            }
        }

        private void OnOfflineServiceChange()
        {
            // Only an Outlook-type holder depends on the offline state. Other types ignore the
            // change.
            if (this.holder.Type == AdvisoryType.OutlookCalendar)
            {
                // Update based on the offline state
                if (offlineService.GetOffline())
                {
                    OutlookAdvisoryManager.Instance.AdvisoryUpdated -= new EventHandler(OnAdvisoryUpdated);
                }
                else
                {
                    OutlookAdvisoryManager.Instance.AdvisoryUpdated += new EventHandler(OnAdvisoryUpdated);
                }
            }
        }

        void IBootable.Shutdown()
        {
            lock (this)
            {
                if (this.started)
                {
                    if (this.holder.Type == AdvisoryType.OutlookCalendar)
                    {
                        OutlookAdvisoryManager.Instance.AdvisoryUpdated -= new EventHandler(OnAdvisoryUpdated);
                    }

                    offlineService.Change -= new Framework.OfflineService.OfflineChanged(OnOfflineServiceChange);

                    // Persists the holder so that the next Initialize restores it.
                    storeService[this.GetType().FullName] = this.holder;

                    this.started = false;
                    // Drops the singleton, so the next Instance call creates a new object.
                    instance = null;
                }
            }
        }

        string IBootable.ID
        {
            get
            {
                return "Advisory Messages";
            }
        }

        #endregion
    }


    #region Advisory Message service event args


    /// <summary>
    /// Carries the active message at the moment of the change; for the Outlook type this is the raw
    /// prefixed string.
    /// </summary>
    public class AdvisoryMessageChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Public field that holds the value passed to the constructor.
        /// </summary>
        public String Message;

        public AdvisoryMessageChangedEventArgs(String message)
        {
            this.Message = message;
        }
    }

    #endregion


    #region AdvisoryInfo object


    /// <summary>
    /// Contains supported advisory messages and the currently active advisory.
    /// </summary>
    [Serializable()]
    public class AdvisoryMessageHolder : ISerializable, ICloneable
    {
        private AdvisoryType type;
        /// <summary>
        /// A list of user-defined advisory messages with the currently
        /// active advisory set.
        /// </summary>
        private List<string> advisoryMessages;
        /// <summary>
        /// Holds the text for the TextBased type and String.Empty for the other types. The
        /// ActiveMessage getter replaces it with Outlook data when the type is OutlookCalendar.
        /// </summary>
        private String activeMessage;

        /// <summary>
        /// Get/Set the advisory type
        /// </summary>
        public AdvisoryType Type
        {
            set
            {
                // TextBased is silently ignored here; it can only be set through the ActiveMessage
                // setter or the constructor.
                if ((value == AdvisoryType.NoAdvisory) ||
                    (value == AdvisoryType.OutlookCalendar))
                {
                    type = value;
                    activeMessage = String.Empty;
                }
            }
            get { return type; }
        }

        /// <summary>
        /// Get/Set the user-defined advisory messages.
        /// </summary>
        public List<String> AdvisoryMessages
        {
            set
            {
                // A null list is ignored. A new list that lacks the current active text resets the
                // holder to no advisory.
                if (value != null)
                {
                    advisoryMessages = value;
                    if (!advisoryMessages.Contains(activeMessage))
                    {
                        this.type = AdvisoryType.NoAdvisory;
                        activeMessage = String.Empty;
                    }
                }
            }
            get { return advisoryMessages; }
        }

        /// <summary>
        /// Get/Set the currently active advisory
        /// </summary>
        public String ActiveMessage
        {
            set
            {
                if ((value == null) || (value == String.Empty))
                {
                    type = AdvisoryType.NoAdvisory;
                    activeMessage = String.Empty;
                }
                else
                {
                    type = AdvisoryType.TextBased;
                    activeMessage = value;
                    // For example, setting "C" on ["A", "", "B", ""] gives ["A", "C", "B", ""].
                    // Setting "E" on the full list ["A", "B", "C", "D"] gives ["E", "B", "C",
                    // "D"].
                    if (!advisoryMessages.Contains(activeMessage))
                    {
                        // Replace the first empty string in the user-defined list
                        for (int i = 0; i < advisoryMessages.Count; i++)
                        {
                            if (advisoryMessages[i].Length <= 0)
                            {
                                advisoryMessages[i] = activeMessage;
                                return;
                            }
                        }

                        // All elements in the list have items
                        // Replace the first message with the new message
                        advisoryMessages[0] = activeMessage;
                    }
                }
            }
            get 
            {
                if (type == AdvisoryType.OutlookCalendar)
                {
                    // Joined with a single space so that ParseMessage can split off the prefix,
                    // status and end time.
                    return AdvisoryMessageHolder.OutlookAdvisoryPrefix + " " + OutlookAdvisoryManager.Instance.CurrentAdvisory;
                }
                else
                {
                    return activeMessage;
                }
            }
        }


        /// <summary>
        /// Marks strings that hold Outlook status rather than user text; ParseMessage tests for it
        /// with StartsWith.
        /// </summary>
        public static string OutlookAdvisoryPrefix = "OLA^^";


        public AdvisoryMessageHolder(AdvisoryType type, 
                                        List<String> messages, 
                                        String activeMessage)
        {
            // Stores its arguments as given, with no checks and no copying of the list;
            // SanityAdvisoryInfo relies on this.
            this.type = type;
            this.advisoryMessages = messages;
            this.activeMessage = activeMessage;
        }


        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Type is written as an int, and the deserializing constructor reads it back with
            // GetInt32.
            info.AddValue("type", (int)type);
            info.AddValue("advisoryMessages", advisoryMessages);
            info.AddValue("activeMessage", activeMessage);
        }

        protected AdvisoryMessageHolder(SerializationInfo info, StreamingContext context)
        {
            try
            {
                advisoryMessages = info.GetValue("advisoryMessages", typeof(List<String>)) as List<String>;
            }
            catch (InvalidCastException)
            {
                // Reached when the stored value is an ArrayList that cannot be read as
                // List<String>; its items are copied into a new string list.
                ArrayList messages = (ArrayList)info.GetValue("advisoryMessages", typeof(ArrayList));
                advisoryMessages = new List<String>((String[])messages.ToArray(typeof(string)));
            }
            catch (SerializationException) { }

            try
            {
                activeMessage = info.GetString("activeMessage");
            }
            catch (SerializationException) { }

            try
            {
                type = (AdvisoryType)info.GetInt32("type");
            }
            catch (SerializationException)
            {
                // A missing type entry defaults to no advisory.
                type = AdvisoryType.NoAdvisory;
            }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Copies the list so that edits to the clone's slots cannot change the original. The
            // strings themselves are immutable.
            return new AdvisoryMessageHolder(type, new List<string>(advisoryMessages.ToArray()), activeMessage);
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            AdvisoryMessageHolder holder = obj as AdvisoryMessageHolder;

            if (holder == null)
            {
                return false;
            }

            // Compares the fields directly, so two Outlook-type holders can be equal even though
            // the getter would build a live string for each.
            if ((this.type != holder.type)
                || (this.advisoryMessages.Count != holder.advisoryMessages.Count))
            {
                return false;
            }

            for (int i = 0; i < this.advisoryMessages.Count; i++)
            {
                if (this.advisoryMessages[i] != holder.advisoryMessages[i])
                {
                    return false;
                }
            }

            return this.activeMessage == holder.activeMessage;
        }

        public override int GetHashCode()
        {
            return this.type.GetHashCode() ^ this.activeMessage.GetHashCode() ^ this.advisoryMessages.GetHashCode();
        }

        #endregion
    }


    #endregion


    /// <summary>
    /// Carries no data; only the fact that the event was raised is passed on.
    /// </summary>
    public class AppSettingsChangedEventArgs : EventArgs
    {
        public AppSettingsChangedEventArgs()
        {
        }
    }
}
