/*
 * Identifies a HID button by usage page, usage ID and display name, and compares, hashes, clones
 * and serializes it from those three values. Equals requires all three to match, while
 * FunctionallyEquals ignores the name, so two controls with the same codes but different labels
 * are only functionally equal. A shared Empty instance is created once in the static constructor;
 * it has an empty name and 0xFFFF for both codes. Deserialization reads each value separately and
 * falls back to zero or an empty name when a key is missing.
 */
using System;
using System.Runtime.Serialization;

namespace SyriFen.HidService
{
    [Serializable]
    public class HidButtonControl : IHidButtonControl, ISerializable, ICloneable
    {
        private ushort hidUsagePage;
        private ushort hidUsageId;
        private string name;
        private static IHidButtonControl empty;

        public static IHidButtonControl Empty
        {
            get
            {
                return empty;
            }
        }

        static HidButtonControl()
        {
            empty = new HidButtonControl(String.Empty, 0xFFFF, 0xFFFF);
        }

        /// <summary>
        /// Leaves both codes at zero and the name null, which Name reports as empty.
        /// </summary>
        protected HidButtonControl()
        {
        }

        public HidButtonControl(string name, ushort hidUsagePage, ushort hidUsageId)
        {
            this.hidUsagePage = hidUsagePage;
            this.hidUsageId = hidUsageId;
            this.name = name;
        }

        public override Boolean Equals(Object obj)
        {
            HidButtonControl control = obj as HidButtonControl;
            if (control == null)
            {
                return false;
            }
            else
                return (String.Equals(this.name, control.name) && this.hidUsagePage.Equals(control.hidUsagePage) && this.hidUsageId.Equals(control.hidUsageId));
        }

        /// <summary>
        /// Builds the hash from the same three values joined by dashes. For example, name Mute,
        /// page 11 and ID 47 hash the string "Mute-11-47", so equal controls hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (Name + "-" + HidUsagePage + "-" + HidUsageId).GetHashCode();
        }

        #region IHidButtonControl Members

        public ushort HidUsagePage
        {
            get
            {
                return hidUsagePage;
            }
        }

        public ushort HidUsageId
        {
            get
            {
                return hidUsageId;
            }
        }

        public string Name
        {
            get
            {
                // Reported as empty when unset, so callers never see null here.
                if (name == null)
                {
                    return String.Empty;
                }
                else
                    return name;
            }
            set
            {
                name = value;
            }
        }

        public bool FunctionallyEquals(object obj)
        {
            HidButtonControl control = obj as HidButtonControl;
            if (control == null)
            {
                return false;
            }
            else
                return (this.hidUsagePage.Equals(control.hidUsagePage) && this.hidUsageId.Equals(control.hidUsageId));
        }

        #endregion

        #region ISerializable Members

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These key names must match the ones read by the protected deserialization
            // constructor.
            info.AddValue("hidUsagePage", hidUsagePage);
            info.AddValue("hidUsageId", hidUsageId);
            info.AddValue("name", name);

        }

        protected HidButtonControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                hidUsagePage = info.GetUInt16("hidUsagePage");
            }
            catch (SerializationException)
            {
                hidUsagePage = 0;
            }

            try
            {
                hidUsageId = info.GetUInt16("hidUsageId");
            }
            catch (SerializationException)
            {
                hidUsageId = 0;
            }

            try
            {
                name = info.GetString("name");
            }
            catch (SerializationException)
            {
                name = String.Empty;
            }

        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Builds a new control from the raw fields, so a null name stays null in the copy rather
        /// than becoming empty.
        /// </summary>
        public Object Clone()
        {
            return new HidButtonControl(this.name, this.hidUsagePage, this.hidUsageId);
        }

        #endregion
    }
}
