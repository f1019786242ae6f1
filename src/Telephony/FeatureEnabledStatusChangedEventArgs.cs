namespace SyriFen.Telephony
{
    using System;


    public class FeatureEnabledStatusChangedEventArgs : EventArgs
    {
        private readonly FeatureEnableStatus featureEnabledStatus;

        public FeatureEnabledStatusChangedEventArgs(FeatureEnableStatus featureEnabledStatus)
        {
            this.featureEnabledStatus = featureEnabledStatus;
        }

        public FeatureEnableStatus FeatureEnabledStatus
        {
            get { return featureEnabledStatus; }
        }
    }
}
