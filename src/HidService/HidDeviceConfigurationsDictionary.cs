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
            HidDeviceConfigurationsDictionary dictionary2 = obj as HidDeviceConfigurationsDictionary;
            if (dictionary2 == null)
            {
                return false;
            }
            if (this.Count != dictionary2.Count)
            {
                return false;
            }

            foreach (IHidDeviceInformation device in this.Keys)
            {
                HidButtonsDictionary buttons2;
                if (!dictionary2.TryGetValue(device, out buttons2))
                {
                    return false;
                }
                if (!Object.Equals(buttons2, this[device]))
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
