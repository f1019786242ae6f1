using System;

namespace SyriFen.HidService
{
    /// <summary>
    /// Identifies a HID device model: vendor, product and version, with their names.
    /// </summary>
    [Serializable]
    public class HidDeviceInformation : IHidDeviceInformation
    {
        private ushort vendorId;
        private string vendorName;
        private ushort productId;
        private string productName;
        private ushort versionNumber;

        public HidDeviceInformation(ushort vendorId, string vendorName, ushort productId, string productName, ushort versionNumber)
        {
            this.vendorId = vendorId;
            this.vendorName = vendorName;
            this.productId = productId;
            this.productName = productName;
            this.versionNumber = versionNumber;
        }

        /// <summary>
        /// Equal when the ids, the version and the names all match.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            HidDeviceInformation info = obj as HidDeviceInformation;
            if (info == null)
            {
                return false;
            }
            else
                return (InformationEquals(info) && String.Equals(this.VendorName, info.VendorName) && String.Equals(this.ProductName, info.ProductName));
        }

        public override int GetHashCode()
        {
            return (VendorId + "-" + VendorName + "-" + ProductId + "-" + ProductName + "-" + VersionNumber).GetHashCode();
        }

        #region IHidDeviceInformation Members

        public ushort VendorId
        {
            get
            {
                return vendorId;
            }
        }

        public string VendorName
        {
            get
            {
                if (vendorName == null)
                {
                    return String.Empty;
                }
                else
                    return vendorName;
            }
            set
            {
                vendorName = value;
            }
        }

        public ushort ProductId
        {
            get
            {
                return productId;
            }
        }

        public string ProductName
        {
            get
            {
                if (productName == null)
                {
                    return String.Empty;
                }
                else
                    return productName;
            }
            set
            {
                productName = value;
            }
        }

        public ushort VersionNumber
        {
            get
            {
                return versionNumber;
            }
        }

        /// <summary>
        /// Equal when the vendor id, product id and version match, whatever the names.
        /// </summary>
        public bool InformationEquals(object obj)
        {
            IHidDeviceInformation info = obj as IHidDeviceInformation;
            if (info == null)
            {
                return false;
            }
            else
                return (this.vendorId.Equals(info.VendorId) && this.productId.Equals(info.ProductId) && this.versionNumber.Equals(info.VersionNumber));
        }

        #endregion
    }
}
