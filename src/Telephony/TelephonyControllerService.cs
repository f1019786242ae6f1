/*
 * Builds the telephony service and hosts it for the rest of the application. Initialize picks the
 * server address from the "YASettings" section, registers a named GenuineTcp remoting channel,
 * initializes a wrapped TelephonyService and publishes it in ServiceRegistry. Shutdown undoes
 * these steps in reverse order, removing the channel only after the service has shut down.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing.Design;
using System.Runtime.Remoting.Channels;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Power;
using SyriFen.YA3;
using Belikov.GenuineChannels.GenuineTcp;

namespace SyriFen.Telephony
{
    [Bootable(BootableType.Service), Prerequisite("SyriFen.YA3.AppSettingsService"), Prerequisite("SyriFen.Power.PowerService"), Prerequisite("SyriFen.YA3.SslTunnelService")]
    public class TelephonyControllerService : StandardService, IBootable
    {
        private ITelephonyService telephonyService = null;

        #region Creation and Singleton

        /// <summary>
        /// The constructor is private, so the only instance is the one handed out by Instance.
        /// </summary>
        private TelephonyControllerService()
        {
        }

        static TelephonyControllerService instance = null;

        public static TelephonyControllerService Instance
        {
            get
            {
                // The object is created on first access, and every later read returns that same
                // object.
                if (TelephonyControllerService.instance == null)
                {
                    TelephonyControllerService.instance = new TelephonyControllerService();
                }

                return TelephonyControllerService.instance;
            }
        }

        #endregion

        public string ID
        {
            get { return "Telephony Service"; }
        }

        /// <summary>
        /// Declared with new, so this method hides the StandardService member and runs only when
        /// called through this type.
        /// </summary>
        public new void Initialize()
        {
            string telephonyServerIp = null;
            string telephonyServerPort = null;

            NameValueCollection TelephonySettings = ConfigurationManager.GetSection("YASettings") as NameValueCollection;

            // In teleworker mode the host is fixed to loopback, and the port comes from config or
            // falls back to 2116. Otherwise both values come from config. If the section is
            // missing, both stay null and are passed to TelephonyService as null.
            if (AppSettingsService.Instance.RunInTeleworkerMode)
            {
                telephonyServerIp = "127.0.0.1";

                if (TelephonySettings != null && TelephonySettings["TelephonyServerPort"] != null)
                {
                    telephonyServerPort = TelephonySettings["TelephonyServerPort"];
                }
                else
                {
                    // This is the default port for the telephony remoting object
                    telephonyServerPort = "2116";
                }
            }
            else if (TelephonySettings != null)
            {
                // NameValueCollection returns null for an absent key, so a missing entry reaches
                // TelephonyService as null.
                telephonyServerIp = TelephonySettings["TelephonyServerIP"];
                telephonyServerPort = TelephonySettings["TelephonyServerPort"];
            }

            telephonyService = new TelephonyServiceWrapper(new TelephonyService(telephonyServerIp, telephonyServerPort));

            // The client channel is registered before the service is initialized.
            this.InitializeRemoting();

            this.telephonyService.Initialize();

            // The key is TelephonyService's full name, but the stored value is the wrapper.
            // Shutdown removes the entry by that same key.
            ServiceRegistry.Add(typeof(TelephonyService).FullName, this.telephonyService);

            this.started = true;
        }

        /// <summary>
        /// Reverses Initialize: the service leaves the registry first, then shuts down, and only
        /// then is the channel unregistered.
        /// </summary>
        public new void Shutdown()
        {
            ServiceRegistry.Remove(typeof(TelephonyService).FullName);

            this.telephonyService.Shutdown();

            this.ShutdownRemoting();

            this.started = false;
        }

        private void InitializeRemoting()
        {
            // create properties for the channel
            Hashtable clientProps = new Hashtable();
            // ShutdownRemoting looks the channel up by this exact name, so the two strings must
            // stay identical.
            clientProps["name"] = this.GetType().FullName + ".RemotingChannel";
            clientProps["ConnectTimeout"] = 3000;
            // The channel is registered with ensureSecurity set to false.
            clientProps["InvocationTimeout"] = 10000;

            // create a channel object with these properties
            GenuineTcpChannel clientChannel = new GenuineTcpChannel(clientProps, null, null);

            // register the channel with the channel services
            ChannelServices.RegisterChannel(clientChannel, false);
        }

        private void ShutdownRemoting()
        {
            // If no channel with this name is registered, GetChannel returns null and nothing is
            // unregistered, so calling this without an earlier InitializeRemoting does nothing.
            IChannel serverChannel = ChannelServices.GetChannel(this.GetType().FullName + ".RemotingChannel");

            if (serverChannel != null)
            {
                ChannelServices.UnregisterChannel(serverChannel);
            }
        }

        /// <summary>
        /// Each member forwards its call unchanged to the wrapped service. Because the registry
        /// stores this object, other code reaches TelephonyService only through the
        /// ITelephonyService members listed here.
        /// </summary>
        private class TelephonyServiceWrapper : ITelephonyService
        {
            private readonly ITelephonyService telephonyService;

            public TelephonyServiceWrapper(ITelephonyService telephonyService)
            {
                this.telephonyService = telephonyService;
            }

            public void ConfigureMiAudio(TspParams tspParams)
            {
                telephonyService.ConfigureMiAudio(tspParams);
            }

            public void ConfigureSwitches(string[] switchIPs)
            {
                telephonyService.ConfigureSwitches(switchIPs);
            }

            public void Initialize()
            {
                telephonyService.Initialize();
            }

            public ISwitch GetSwitch(string switchIP)
            {
                return telephonyService.GetSwitch(switchIP);
            }

            public void Shutdown()
            {
                telephonyService.Shutdown();
            }

            public void ConfigureSwitch(string switchIP)
            {
                telephonyService.ConfigureSwitch(switchIP);
            }

            /// <summary>
            /// Same as the single-argument overload, but also passes the demo flag through to the
            /// inner service.
            /// </summary>
            public void ConfigureSwitch(string switchIP, bool demo)
            {
                telephonyService.ConfigureSwitch(switchIP, demo);
            }

            public ISwitch[] GetSwitches()
            {
                return telephonyService.GetSwitches();
            }

            public void UnConfigureSwitches(string[] switches)
            {
                telephonyService.UnConfigureSwitches(switches);
            }

            public void RefreshSwitches(string[] switchIPs)
            {
                telephonyService.RefreshSwitches(switchIPs);
            }

            public ISwitchCacheRefreshSettings GetSwitchCacheRefreshSettings(string switchIP)
            {
                return telephonyService.GetSwitchCacheRefreshSettings(switchIP);
            }

            public void SetSwitchCacheRefreshSettings(string switchIP, ISwitchCacheRefreshSettings settings)
            {
                telephonyService.SetSwitchCacheRefreshSettings(switchIP, settings);
            }
        }
    }
}
