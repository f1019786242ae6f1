using System.Collections;
using SyriFen.Contacts;

namespace SyriFen.PIM.BaseClasses
{
    /// <summary>
    /// BaseScheduleItem is a base class for all ScheduleItem's.
    /// </summary>
    internal abstract class BaseScheduleItem : BaseItem, IScheduleItem
    {
        #region Protected Members

        protected string Content = string.Empty;

        protected string Subject = string.Empty;

        protected IEmail[] Recipients = new IEmail[0];

        #endregion

        /// <summary>
        /// Returns a string consisting of the schedule items subject, content, and the
        /// concatination of each recipients email name and email address.
        /// </summary>
        /// <returns>The schedule items subject, content, and its recipients</returns>
        public sealed override string ToString()
        {
            // Allocate it with a large initial capacity (so it won't be allocated again)
            ArrayList a = new ArrayList(32); 
            
            // Subject comes first, then Content, then each recipient's label and address, all
            // joined by single spaces.
            a.Add(Subject);
            a.Add(Content);
            foreach (IEmail email in Recipients)
            {
                a.Add(email.Label);
                a.Add(email.Email);
            }    

            // The ArrayList holds only strings, so each cast below succeeds unless a recipient has
            // a null label or email, and string.Join treats a null element as empty.
            string[] list = new string[a.Count];
            for (int counter = 0; counter < a.Count; counter++)
            {
                list[counter] = (string) a[counter];
            }
            
            return string.Join(" ", list);
        }

        #region IScheduleItem Members

        string IScheduleItem.Content
        {
            get { return Content; }
        }

        string IScheduleItem.Subject
        {
            get { return Subject; }
        }

        /// <summary>
        /// A new EmailCollection is built on every read, so callers get their own collection
        /// wrapper rather than the field.
        /// </summary>
        EmailCollection IScheduleItem.Recipients
        {
            get
            {
                return new EmailCollection(Recipients);
            }
        }

        /// <summary>
        /// Gets the name of the item. (This is the same as the subject)
        /// </summary>
        /// <returns>The name of the scheduled item.</returns>
        public override string Name
		{
			get { return Subject; }
		}

        /// <summary>
        /// Gets the type of the item (ItemType.ScheduleItem)
        /// </summary>
        /// <returns>ItemType.ScheduleItem</returns>
        public sealed override ItemType ItemType
        {
            get { return PIM.ItemType.ScheduleItem; }
        }

        #endregion
    }
}
