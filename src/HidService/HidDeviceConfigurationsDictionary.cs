using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyriFen.HidService
{
    /// <summary>
    /// The button mapping of each configured device.
    /// </summary>
    [Serializable]
    public class HidDeviceConfigurationsDictionary : SyriFen.Library.StoredDictionary<IHidDeviceInformation, HidButtonsDictionary>
    {
        public HidDeviceConfigurationsDictionary()
        {
        }

        protected HidDeviceConfigurationsDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Equal when both hold the same devices with equal button mappings.
        /// </summary>
        public override bool Equals(object obj)
        {
            HidDeviceConfigurationsDictionary other = obj as HidDeviceConfigurationsDictionary;
            if (other == null)
            {
                return false;
            }
            if (this.Count != other.Count)
            {
                return false;
            }

            foreach (IHidDeviceInformation device in this.Keys)
            {
                HidButtonsDictionary otherButtons;
                if (!other.TryGetValue(device, out otherButtons))
                {
                    return false;
                }
                if (!Object.Equals(otherButtons, this[device]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
