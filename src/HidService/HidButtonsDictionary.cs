using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyriFen.HidService
{
    /// <summary>
    /// Maps each action to one button; the same button may be bound to several actions.
    /// </summary>
    [Serializable]
    public class HidButtonsDictionary : SyriFen.Library.StoredDictionary<HidButtonAction, IHidButtonControl>, ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HidButtonsDictionary"/> class that is empty, has the default initial capacity, 
        /// and uses the default equality comparer for the key type.
        /// </summary>
        public HidButtonsDictionary()
        {
        }

        public HidButtonsDictionary(HidButtonsDictionary buttonMapping)
            : base(buttonMapping)
        {
        }

        /// <summary>
        /// Needed so the dictionary can be rebuilt by serialization.
        /// </summary>
        protected HidButtonsDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets a HidButtonAction from a HidUsagePage and HidUsageId.
        /// </summary>
        /// <param name="usagePage">The Hid Usage Page.</param>
        /// <param name="usageId">The Hid Usage Id.</param>
        /// <param name="iButton">The button. If no action is found, this will be null.</param>
        /// <returns>The Hid Action or HidButtonAction.Undefined otherwise</returns>
        public HidButtonAction GetActionFromCodes(ushort usagePage, ushort usageId, out IHidButtonControl iButton)
        {
            iButton = null;
            // Linear scan; if one code pair is bound to several actions, whichever the enumeration
            // yields first wins.
            foreach (HidButtonAction action in this.Keys)
            {
                IHidButtonControl control = base[action];
                // A null control in the map throws here.
                if (control.HidUsagePage == usagePage && control.HidUsageId == usageId)
                {
                    iButton = control;
                    return action;
                }
            }
            return HidButtonAction.Undefined;
        }



        /// <summary>
        /// Equal when both hold the same actions with equal controls, whatever the insertion order.
        /// </summary>
        public override bool Equals(object obj)
        {
            HidButtonsDictionary dictionary2 = obj as HidButtonsDictionary;
            if (dictionary2 == null)
            {
                return false;
            }
            if (this.Count != dictionary2.Count)
            {
                return false;
            }

            foreach (HidButtonAction action in this.Keys)
            {
                IHidButtonControl control2;
                if (!dictionary2.TryGetValue(action, out control2))
                {
                    return false;
                }
                if (!Object.Equals(control2, this[action]))
                {
                    return false;
                }
            }
                
            return true;
        }

        /// <summary>
        /// Keeps the base reference hash, so two dictionaries that are Equal can still hash
        /// differently.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region ICloneable Members

        public object Clone()
        {
            HidButtonsDictionary toFill = new HidButtonsDictionary();
            foreach (HidButtonAction action in this.Keys)
            {
                // Deep copy: every control must implement ICloneable, or the null result of the
                // cast throws.
                toFill[action] = (IHidButtonControl)(this[action] as ICloneable).Clone();
            }
            return toFill;
            
        }

        #endregion
    }
}
