/*
 * A display item for choosing contact information, pairing a label with an image, a
 * ContactInfoType and an optional presence provider. ToString returns the label, which list
 * controls commonly display.
 */
using System;
using System.Drawing;
using SyriFen.Contacts;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	public class ContactInformationComboBoxItem {

		public String Label;
		public ContactInfoType Type;

        public PresenceProvider PresenceProvider;

		/// <summary>
		/// The image can only be set by a constructor, while the other members are public fields
		/// that can be changed later.
		/// </summary>
		private readonly Image image;
		public Image Image {
			get { return image; }
		}

        public override String ToString () {
		    return Label;
		}
        
		public ContactInformationComboBoxItem (string label, Image image, ContactInfoType type)
		{
            Label = label;            
			this.image = image;
			Type = type;
		}

        /// <summary>
        /// The three-argument constructor leaves PresenceProvider at its default value.
        /// </summary>
        public ContactInformationComboBoxItem( string label, Image image, ContactInfoType type, PresenceProvider presenceProvider) {
            Label = label;            
            this.image = image;
            Type = type;
            PresenceProvider = presenceProvider;
        }
	}
}
