using System;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Text;
using NameDisplayFormat = SyriFen.Search.NameDisplayFormat;
using System.Resources;

namespace SyriFen.YA3.Services {
    /// <summary>
    /// This code is the YA wrapper for the library class.  It needs to be
    /// singleton because it uses registry resources for initialization.
    /// </summary>
    [Prerequisite("SyriFen.YA3.AppSettingsService")]
    [Prerequisite("SyriFen.Framework.StoreService")]
    [Bootable(BootableType.Service)]
    public class ContactDisplaySettingsService : StandardService, IBootable {
        /// <summary>
        /// Shared default settings; override lookups compare against this by value through the ==
        /// operator.
        /// </summary>
        private static ContactDisplaySettings defaultsettings;
        private static ContactDisplaySettingsService instance;
        private StoreService storeService;
        private AppSettingsService appsettings = null;
        private Hashtable specialcontacts = null;

        public static ContactDisplaySettings DefaultSettings {
            get {
                // Callers always get a copy, so they cannot change the shared default.
                return (ContactDisplaySettings)defaultsettings.Clone();
            }
        }

        /// <summary>
        /// Replaces any override for the contact. A null setting, or one equal in value to the
        /// default, just removes the override, so the table holds only real overrides.
        /// </summary>
        public void SetSettings(IContact contact, ContactDisplaySettings settings) {
            if (specialcontacts.Contains(contact.ID)) {
                specialcontacts.Remove(contact.ID);
            }

            if (settings != null && settings != defaultsettings)
                specialcontacts.Add(contact.ID, settings);
        }

        public ContactDisplaySettings GetSettings(IContact contact) {
            if (specialcontacts.Contains(contact.ID)) {
                // Overrides are handed out as clones; an entry that is not ICloneable falls
                // through to a copy of the default.
                ICloneable c = specialcontacts[contact.ID] as ICloneable;
                if (c != null) {
                    return (ContactDisplaySettings)c.Clone();
                }
            }

            return (ContactDisplaySettings)ContactDisplaySettingsService.defaultsettings.Clone();
        }

        public string DisplayName(IContact contact) {
            if (!started) {
                throw new ApplicationException("ContactDisplaySettingsService has not started yet");
            }

            // Uses the stored override instance directly; the overload below then returns its
            // DisplayName.
            if (specialcontacts.Contains(contact.ID)) {
                return this.DisplayName(contact, (ContactDisplaySettings)specialcontacts[contact.ID]);
            }

            return this.DisplayName(contact, ContactDisplaySettingsService.defaultsettings);
        }

        public string DisplayName(IContact contact, ContactDisplaySettings settings) {
            if (!started) {
                throw new ApplicationException("ContactDisplaySettingsService has not started yet");
            }

            // Any settings that differ in value from the default return their DisplayName
            // verbatim, even if it is empty.
            if (settings != ContactDisplaySettingsService.defaultsettings) {
                return settings.DisplayName;
            }

            // Names that StringTools.IsChineseName accepts are joined last, middle, first with no
            // separators.
            if (StringTools.IsChineseName(contact.LastName)) {
                return contact.LastName + contact.MiddleName + contact.FirstName;
            } else if (contact.FirstName.Length + contact.MiddleName.Length + contact.LastName.Length > 0) {
                string first , middle , last;
                string firstmiddleseparator = string.Empty;
                string middlelastseparator = string.Empty;

                // FirstLast gives "First Middle Last"; a space goes in only between non-empty
                // parts, so first "Ann" and last "Lee" give "Ann Lee".
                if (appsettings.DefaultNameFormat == NameDisplayFormat.FirstMiddleLast) {
                    first = contact.FirstName;
                    middle = contact.MiddleName;
                    last = contact.LastName;

                    if (first.Length > 0 && middle.Length > 0) {
                        firstmiddleseparator = " ";
                    }

                    if ((first.Length > 0 || middle.Length > 0) && last.Length > 0) {
                        middlelastseparator = " ";
                    }
                } else {
                    last = contact.LastName;
                    first = contact.FirstName;
                    middle = contact.MiddleName;

                    if (last.Length > 0) {
                        if (first.Length > 0 || middle.Length > 0) {
                            firstmiddleseparator = ", ";
                        }
                    }

                    if (first.Length > 0 && middle.Length > 0) {
                        middlelastseparator = " ";
                    }

                    return last + firstmiddleseparator + first + middlelastseparator + middle;
                }

                return first + firstmiddleseparator + middle + middlelastseparator + last;
            } else if (contact.CompanyName.Length > 0) {
                return contact.CompanyName;
            } else {

                return LocalizationHelper.LoadString("unknownsentencecase", ResourceHelper.GetResourceManager());
            }
        }

        private ContactDisplaySettingsService() {
        }

        /// <summary>
        /// Lazily creates the single instance under a type-wide lock, so concurrent first calls
        /// cannot make two of them.
        /// </summary>
        public static ContactDisplaySettingsService Instance {
            get {
                lock (typeof(ContactDisplaySettingsService)) {
                    if (instance == null)
                        instance = new ContactDisplaySettingsService();
                    return instance;
                }
            }
        }

        public string ID {
            get {
                return "Contact Display Settings Service";
            }
        }

        public void Initialize() {
            lock (this) {
                if (!started) {
                    // Default settings are rebuilt on each start because Shutdown sets them to
                    // null.
                    defaultsettings = new ContactDisplaySettings(string.Empty);

                    string thisservice = this.GetType().FullName;
                    appsettings = (AppSettingsService)ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
                    storeService = (StoreService)ServiceRegistry.Lookup(typeof(StoreService).FullName);
                    // Overrides saved by an earlier Shutdown are restored from the store under
                    // this type's full name; a stored value that is not a Hashtable yields null.
                    if (storeService[thisservice] != null) {
                        specialcontacts = storeService[thisservice] as Hashtable;
                    } else {
                        specialcontacts = new Hashtable();
                    }

                    // Registered only after settings and overrides are loaded, then marked
                    // started, which the DisplayName methods require.
                    ServiceRegistry.Add(thisservice, this);

                    started = true;
                }
            }
        }

        public void Shutdown() {
            lock (this) {
                if (started) {
                    string thisservice = this.GetType().FullName;

                    // Saves the overrides under the same key Initialize reads, so they carry over
                    // to the next start.
                    storeService[thisservice] = specialcontacts;

                    ServiceRegistry.Remove(thisservice);

                    defaultsettings = null;
                    storeService = null;
                    appsettings = null;
                    started = false;
                }
            }
        }

        /// <summary>
        /// Provides settings for Contact name display.
        /// </summary>
        [Serializable]
        public class ContactDisplaySettings : ICloneable, ISerializable {
            private string _displayName;

            /// <summary>
            /// Gets or sets the contact's name format.
            /// </summary>
            /// <value>The name format.</value>
            public string DisplayName {
                get { return _displayName; }
                set {
                    // Null is stored as an empty string, so _displayName is never null and Equals
                    // and GetHashCode can rely on it.
                    if (value == null) {
                        _displayName = string.Empty;
                        return;
                    }

                    _displayName = value;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ContactDisplaySettings"/> class with empty parameters.
            /// </summary>
            public ContactDisplaySettings()
                : this(string.Empty) {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ContactDisplaySettings"/> class.
            /// </summary>
            /// <param name="displayName">The display name format.</param>
            public ContactDisplaySettings(string displayName) {
                if (displayName == null) {
                    _displayName = string.Empty;
                    return;
                }

                _displayName = displayName;
            }

            /// <summary>
            /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
            /// </summary>
            /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
            /// <returns>
            /// <c>true</c> if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj) {
                if (obj == null) {
                    return false;
                }

                // Exact type match, so a subclass instance is never equal to a base instance with
                // the same name.
                if (GetType() != obj.GetType()) {
                    return false;
                }

                if (_displayName != ((ContactDisplaySettings)obj)._displayName) {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Serves as a hash function for a particular type.
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="T:System.Object"/>.
            /// </returns>
            public override int GetHashCode() {
                return _displayName.GetHashCode();
            }

            /// <summary>
            /// Implements the operator ==.
            /// </summary>
            /// <param name="c1">The c1.</param>
            /// <param name="c2">The c2.</param>
            /// <returns>The result of the operator.</returns>
            public static bool operator ==(ContactDisplaySettings c1, ContactDisplaySettings c2) {
                // object.Equals handles null on either side before calling the overridden Equals.
                return object.Equals(c1, c2);
            }

            /// <summary>
            /// Implements the operator !=.
            /// </summary>
            /// <param name="c1">The c1.</param>
            /// <param name="c2">The c2.</param>
            /// <returns>The result of the operator.</returns>
            public static bool operator !=(ContactDisplaySettings c1, ContactDisplaySettings c2) {
                return !(c1 == c2);
            }

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            /// <returns>
            /// A new object that is a copy of this instance.
            /// </returns>
            public object Clone() {
                return new ContactDisplaySettings(_displayName);
            }

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            public void GetObjectData(SerializationInfo info, StreamingContext context) {
                info.AddValue("displayName", _displayName);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ContactDisplaySettings"/> class.
            /// </summary>
            /// <param name="info">The object that maintains the data.</param>
            /// <param name="context">The data stream.</param>
            protected ContactDisplaySettings(SerializationInfo info, StreamingContext context) {
                // A serialized form without "displayName" loads as an empty name instead of
                // failing.
                try {
                    _displayName = info.GetString("displayName");
                } catch (SerializationException) {
                    _displayName = string.Empty;
                }
            }
        }
    }
}
