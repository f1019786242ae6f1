/*
 * Defines the labelled value carried in drag data, plus subclasses that mark a value as a contact
 * ID, e-mail, group ID, name or phone number so that DragData can find items by class. Labels are
 * cut to Limits.Label characters. Name and phone values are cut to Limits.ContactName and
 * Limits.PhoneNumber; other values are kept as given, including null.
 */
using System;

namespace SyriFen.PIM.DragAndDrop
{
    public class DragDataItem
    {
        private string itemLabel;
        private string itemValue;

        public DragDataItem(string itemLabel, string itemValue)
        {
            // A null label throws, but a null value is accepted.
            if (itemLabel == null) throw new System.ArgumentNullException("itemLabel");
            this.itemLabel = itemLabel.Substring(0, System.Math.Min(itemLabel.Length, Limits.Label));
            this.itemValue = itemValue;
        }

        public string ItemLabel
        {
            get { return itemLabel; }
        }

        public string ItemValue
        {
            get { return itemValue; }
        }

        /// <summary>
        /// Lets a subclass replace the value after the base constructor has stored it; this is how
        /// the name and phone items apply their length limits.
        /// </summary>
        protected void SetItemValue(string itemValue)
        {
            this.itemValue = itemValue;
        }
    }

    // drag item used to pass the ID of a contact to the PIM engine
    public class ContactIdDragDataItem : DragDataItem
    {
        public ContactIdDragDataItem(string label, string itemValue)
            : base(label, itemValue)
        {
        }
    }

    public class EmailDragDataItem : DragDataItem
    {
        public EmailDragDataItem(string label, string itemValue)
            : base(label, itemValue)
        {
        }
    }

    // drag item used to pass the ID of a group to the PIM engine
    public class GroupIdDragDataItem : DragDataItem
    {
        public GroupIdDragDataItem(string label, string itemValue)
            : base(label, itemValue)
        {
        }
    }

    public class NameDragDataItem : DragDataItem
    {
        public NameDragDataItem(string label, string itemValue)
            : base(label, itemValue)
        {
            if (itemValue != null)
            {
                // A name longer than Limits.ContactName keeps only its first Limits.ContactName
                // characters; a shorter name is kept whole.
                SetItemValue(itemValue.Substring(0, System.Math.Min(itemValue.Length, Limits.ContactName)));
            }
        }
    }

    public class PhoneNumberDragDataItem : DragDataItem
    {
        public PhoneNumberDragDataItem(string label, string itemValue)
            : base(label, itemValue)
        {
            if (itemValue != null)
            {
                SetItemValue(itemValue.Substring(0, System.Math.Min(itemValue.Length, Limits.PhoneNumber)));
            }
        }
    }
}
