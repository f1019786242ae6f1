/*
 * Gives application-wide static access to the configured telephony devices and the offline flag,
 * and defines a list-view row type for callers. Each device property asks the service registry for
 * the telephony and settings services, gets the switch at the configured SwitchIP and fetches a
 * device by one of three extensions. The devices are cached on first non-null result and never
 * reset, so later settings changes do not reach a cached device. The availability and offline
 * properties repeat their lookups on every read. CallerListData adapts a Caller record to a
 * list-view row whose label is the caller's name.
 */
using System.Windows.Forms;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.PIM;
using SyriFen.Telephony;
using SyriFen.YA3.Services.DialService;
using SyriFen.Branding;
using SyriFen.MSN;
using Microsoft.Win32;
using SyriFen.Controls.ListViewControl;

namespace SyriFen.YA3
{
    public static class YAApplication
    {
        /// <summary>
        /// Caches filled lazily by the matching properties below; they stay null until first read.
        /// </summary>
        private static Device phone;
        private static Device hardPhone;
        private static Device softPhone;

        public static Device Phone
        {
            get
            {
                // The cache is only tested for null, so if GetDevice yields null the whole lookup
                // runs again on the next read.
                if (phone == null)
                {
                    ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);

                    AppSettingsService appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
                    ISwitch switchIn = telephonyService.GetSwitch(appSettings.SwitchIP);
                    // Phone uses DefaultExtension; HardPhone and SoftPhone below differ only in
                    // using DPExtension and SPExtension on the same switch.
                    phone = (Device)switchIn.GetDevice(appSettings.DefaultExtension);
                }

                return phone;
            }
        }

        public static Device HardPhone
        {
            get
            {
                if (hardPhone == null)
                {
                    ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);

                    AppSettingsService appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
                    ISwitch switchIn = telephonyService.GetSwitch(appSettings.SwitchIP);
                    hardPhone = (Device)switchIn.GetDevice(appSettings.DPExtension);
                }

                return hardPhone;
            }
        }

        public static Device SoftPhone
        {
            get
            {
                if (softPhone == null)
                {
                    ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);

                    AppSettingsService appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
                    ISwitch switchIn = telephonyService.GetSwitch(appSettings.SwitchIP);
                    softPhone = (Device)switchIn.GetDevice(appSettings.SPExtension);
                }

                return softPhone;
            }
        }

        /// <summary>
        /// Not cached: every read looks up both services and queries the switch, so the answer
        /// tracks the switch's current state.
        /// </summary>
        public static bool IsSoftPhoneAvailable
        {
            get
            {
                ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);

                AppSettingsService appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
                return telephonyService.GetSwitch(appSettings.SwitchIP).IsDeviceAvailable(appSettings.SPExtension);
            }
        }

        public static bool IsHardPhoneAvailable
        {
            get
            {
                ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);

                AppSettingsService appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
                return telephonyService.GetSwitch(appSettings.SwitchIP).IsDeviceAvailable(appSettings.DPExtension);
            }
        }

        /// <summary>
        /// Read fresh from OfflineService on each access rather than stored.
        /// </summary>
        public static bool IsOffline
        {
            get 
            {
                OfflineService offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);

                return offlineService.GetOffline();
            }
        }
    }

    /// <summary>
    /// Row data for a list view that exposes a Caller; the row keeps no name of its own.
    /// </summary>
    public class CallerListData : BasicRowData
    {
        #region Fields (1) 

        /// <summary>
        /// Must be set before Label is used, since both accessors dereference it and a null value
        /// throws NullReferenceException.
        /// </summary>
        public Caller Caller;

        #endregion 

        #region Properties (1) 

        /// <summary>
        /// Return the Text value for display on the ListView.
        /// </summary>
        public override string Label
        {
            get { return Caller.CallerName; }
            // Editing the label writes straight into the wrapped Caller's CallerName.
            set { Caller.CallerName = value; }
        }

        #endregion 

        #region Constructors (1) 

        /// <summary>
        /// Construct a CallerListData for insertion as a row within
        /// a CallerListViewManager.
        /// </summary>
        /// <param name="caller">The call record to be displayed in this row.</param>
        public CallerListData( Caller caller)
        {
            Caller = caller;
        }
        #endregion 
    }
}
