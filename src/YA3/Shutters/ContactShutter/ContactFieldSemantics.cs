/*
 * Works out whether a contact's fields can be edited, based on its contact type and on whether its
 * semantics report synchronization. The constructor computes three flags once. IsStatic combines
 * them, and the type, label and value properties all return IsStatic, so a contact's fields are
 * either all locked or all editable together.
 */
using SyriFen.Contacts;

namespace SyriFen.YA3.Shutters.ContactShutter {
    /// <summary>
    /// Determine which editable fields are available for editing
    /// </summary>
    public class ContactFieldSemantics {

        private readonly bool isPersonal;
        private readonly bool isImported;
        private readonly bool isSynchronized;

        public ContactFieldSemantics (ContactSemantics semantics, ContactType contactType) {
            isPersonal = contactType == ContactType.Personal;
            isImported = contactType == ContactType.PIM;
            // Synchronization only counts for imported (PIM) contacts, so a Personal contact never
            // reports IsSynchronized even if its semantics do.
            isSynchronized = semantics.IsSynchronized && isImported;

        }

        public bool IsPersonal {
            get {
                return isPersonal;
            }
        }

        public bool IsImported {
            get {
                return isImported;
            }
        }

        public bool IsSynchronized {
            get {
                return isSynchronized;
            }
        }

        public bool IsStatic {
            get {
                // Example: a contact that is neither Personal nor PIM is static, a PIM contact is
                // static only when synchronized, and a Personal contact is never static.
                return (!IsPersonal && !IsImported) || (IsSynchronized);
            }
        }

        public bool IsTypeFixed {
            get {
                return IsStatic;
            }
        }

        public bool IsLabelFixed {
            get {
                return IsStatic;
            }
        }

        public bool IsValueFixed {
            get {
                return IsStatic;
            }
        }

    }

}
