/*
 * Holds one row of contact information for a list view: its value, default and favorite flags,
 * source types, account code and presence provider. Each constructor also builds a
 * ContactFieldSemantics from the given semantics and contact type. The overloads differ only in
 * whether an account code or a presence provider is supplied; otherwise AccountCode is empty and
 * PresenceProvider is Unknown. CompareTo orders rows by Type first, then by label ignoring case.
 */
using System;
using SyriFen.Controls;
using SyriFen.Contacts;

namespace SyriFen.YA3.Shutters.ContactShutter {

    public class ContactInformationListData: Controls.ListViewControl.BasicRowData, IComparable {
        private string label;

        public string AccountCode;
        public string Value;
        public bool IsDefault;
        public bool IsFavorite;
        public ContactInfoType Type;
        public ContactType ContactType;
        public PIMType PIMType;
        public ViewType SourceView;
        public PresenceProvider PresenceProvider;

        /// <summary>
        /// Built once in the constructor, so assigning ContactType later does not update these
        /// editability flags.
        /// </summary>
        public ContactFieldSemantics Semantics;

        public IPresenceContact originalWRContact;
        public IPresenceContact originalCollabContact;

        /// <summary>
        /// Overrides the base row's label and is backed by the private field that CompareTo reads.
        /// </summary>
        public override string Label {
            get { return label; }
            set { label = value; }
        }

        public ContactInformationListData (string description, string aValue, 
            bool isDefault, ContactInfoType type, ContactType contactType,
            PIMType pimType, bool isFavorite, string accountCode, ContactSemantics semantics)
        {
            label = description;
            Value = aValue;
			IsDefault = isDefault;
			IsFavorite = isFavorite;
			Type = type;
			ContactType = contactType;
			PIMType = pimType;
            // Overwritten by the chaining constructor when a messenger type is given.
            PresenceProvider = PresenceProvider.Unknown;
            AccountCode = accountCode;
            Semantics = new ContactFieldSemantics( semantics, contactType );
        }

		public ContactInformationListData (string description, string aValue, 
			bool isDefault, ContactInfoType type, ContactType contactType,
			PIMType pimType, bool isFavorite, ContactSemantics semantics)
		{
			label = description;
			Value = aValue;
			IsDefault = isDefault;
			IsFavorite = isFavorite;
			Type = type;
			ContactType = contactType;
			PIMType = pimType;
			PresenceProvider = PresenceProvider.Unknown;
            AccountCode = "";
            Semantics = new ContactFieldSemantics( semantics, contactType );
		}

        /// <summary>
        /// Chains to the overload without an account code, so AccountCode is empty, then replaces
        /// the default PresenceProvider.Unknown.
        /// </summary>
        public ContactInformationListData (string description, string aValue, 
            bool isDefault, ContactInfoType type, ContactType contactType,
            PIMType pimType, bool isFavorite, PresenceProvider messengerType, 
            ContactSemantics semantics) :
            this( description, aValue, isDefault, type, contactType, 
                pimType, isFavorite, semantics)
        {
            PresenceProvider = messengerType;
        }

        /// <summary>
        /// Example: a row of a lower Type sorts first regardless of label, and two rows of the same
        /// Type labelled "Work" and "work" compare as 0.
        /// </summary>
        public int CompareTo (object obj) {
            ContactInformationListData data = obj as ContactInformationListData;

            // A null argument compares equal instead of sorting before or after this row.
            if (obj == null) {
                return 0;
            } else if (Type < data.Type) {
                return -1;
            } else if (Type > data.Type) {
                return 1;
            } else {
                // Passing true makes the comparison case-insensitive.
                return string.Compare (label, (obj as ContactInformationListData).label, true);
            }
        }
    }
}
