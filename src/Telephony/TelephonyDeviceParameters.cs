namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Settings of one phone to configure on a switch.
    /// </summary>
    public class TelephonyDeviceParameters
    {
        private readonly string extension;
        private readonly PhoneModel phoneModel;
        private readonly string alertAudioDevice;
        private readonly int internalExtensionLength;
        private readonly string tonesRoot;
        private readonly string countryTonesID;
        private readonly DeviceType defaultDevice;
        private readonly string inputAudioDevice;
        private readonly string outputAudioDevice;

        public TelephonyDeviceParameters(string extension, PhoneModel phoneModel, string alertAudioDevice,
            int internalExtensionLength, string tonesRoot, string countryTonesID, DeviceType defaultDevice,
            string inputAudioDevice, string outputAudioDevice)
        {
            this.extension = extension;
            this.phoneModel = phoneModel;
            this.alertAudioDevice = alertAudioDevice;
            this.internalExtensionLength = internalExtensionLength;
            this.tonesRoot = tonesRoot;
            this.countryTonesID = countryTonesID;
            this.defaultDevice = defaultDevice;
            this.inputAudioDevice = inputAudioDevice;
            this.outputAudioDevice = outputAudioDevice;
        }

        public string Extension
        {
            get { return extension; }
        }

        public PhoneModel PhoneModel
        {
            get { return phoneModel; }
        }

        public string AlertAudioDevice
        {
            get { return alertAudioDevice; }
        }

        public int InternalExtensionLength
        {
            get { return internalExtensionLength; }
        }

        public string TonesRoot
        {
            get { return tonesRoot; }
        }

        public string CountryTonesID
        {
            get { return countryTonesID; }
        }

        public DeviceType DefaultDevice
        {
            get { return defaultDevice; }
        }

        public string InputAudioDevice
        {
            get { return inputAudioDevice; }
        }

        public string OutputAudioDevice
        {
            get { return outputAudioDevice; }
        }
    }
}
