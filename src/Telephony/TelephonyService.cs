/*
 * Keeps this server's registry of telephone switches and the single softphone. A switch whose
 * address is not yet resolved waits in pendingSwitches under the given address. Once
 * OnSwitchAvailabilityChanged resolves it through DNS, it moves to switches, keyed by the resolved
 * IP. name2ip maps each given name to that IP, so several names can alias one switch, and
 * UnConfigureSwitches shuts a switch down only when its last alias goes. Public operations take
 * syncLock, and ConfigureMiAudio throws unless its switch was configured first.
 */
using System;
using WAVEAndSoftphoneLib;
using System.Collections.Generic;

using SyriFen.ElderixSoftphone;
using SyriFen.Framework;
using SyriFen.Telephony.MiTai;
using SyriFen.Application;
using SyriFen.Library;

namespace SyriFen.Telephony
{
    /// <summary>
    /// Provides services on a telephone server.
    /// </summary>
    public class TelephonyService : ITelephonyService
    {
        /// <summary>
        /// Set by the constructor, so the most recently constructed service is the one returned.
        /// </summary>
        private static ITelephonyService instance;

        /// <summary>
        /// Gets the only instance of this class.
        /// </summary>
        public static ITelephonyService Instance
        {
            get
            {
                return instance;
            }
        }


        /// <summary>
        /// Created by ConfigureMiAudio and given to each switch configured afterwards. Switches
        /// configured earlier get null here, apart from the local switch, which ConfigureMiAudio
        /// sets directly.
        /// </summary>
        SoftPhone softphone = null;

        /// <summary>
        /// Resolved switches, keyed by resolved IP.
        /// </summary>
        readonly Dictionary<string, ISwitch> switches = new Dictionary<string, ISwitch>();
        /// <summary>
        /// Switches still awaiting resolution, keyed by the address they were configured with.
        /// </summary>
        readonly Dictionary<string, ISwitch> pendingSwitches = new Dictionary<string, ISwitch>();
        /// <summary>
        /// Maps each given name or address to the resolved IP of its switch. Several names may map
        /// to one IP.
        /// </summary>
        readonly Dictionary<string, string> name2ip = new Dictionary<string, string>();

        readonly string serverIP;
        readonly string port;
        TimerService timerService;

        readonly object syncLock = new object();

        /// <summary>
        /// Finds only resolved switches, so a pending or unknown name gives null.
        /// </summary>
        private ISwitch GetSwitchFromName(string name)
        {
            if (name != null && name2ip.ContainsKey(name))
            {
                string ip;
                if (name2ip.TryGetValue(name, out ip))
                {
                    ISwitch switchObj;
                    
                    if (switches.TryGetValue(ip, out switchObj))
                    {
                        return switchObj;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the mapped IP, or an empty string when the name is null or unmapped.
        /// </summary>
        private string GetIPFromName(string name)
        {
            string ip = string.Empty;
            if (name != null && name2ip.ContainsKey(name))
            {
                if (!name2ip.TryGetValue(name, out ip))
                {
                    ip = SyriFen.Networking.Dns.GetIPAddressesByName(name)[0];
                }
            }

            return ip;
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ip">This server's IP.</param>
        /// <param name="port">This server's WCF/TCP/Remoting port.</param>
        public TelephonyService(string ip, string port)
        {
            instance = this;
            this.serverIP = ip;
            this.port = port;
        }


        #region properties

        public string ServerIP
        {
            get
            {
                return serverIP;
            }
        }

        public string Port
        {
            get
            {
                return port;
            }
        }

        public Dictionary<string, ISwitch> Switches
        {
            get
            {
                return switches;
            }
        }

        public Dictionary<string, ISwitch> PendingSwitches
        {
            get
            {
                return pendingSwitches;
            }
        }

        #endregion


        /// <summary>
        /// Initialize the telephony service.
        /// </summary>
        public virtual void Initialize()
        {
            // Shutdown checks timerService for null, so it still works if this never ran.
            timerService = TimerService.Instance;

            timerService.Initialize();
        }


        /// <summary>
        /// Shut down the telephony service and all the resources.
        /// </summary>
        public virtual void Shutdown()
        {
            lock (syncLock)
            {
                if (timerService != null)
                {
                    timerService.Shutdown();
                }

                // The IPs are copied first because UnConfigureSwitches removes entries from
                // switches, which cannot happen while they are being enumerated.
                List<string> switchIPs = new List<string>();

                foreach (ISwitch s in switches.Values)
                {
                    switchIPs.Add(s.IP);
                }

                UnConfigureSwitches(switchIPs.ToArray());

                if (softphone != null)
                {
                    softphone.Shutdown();
                    softphone = null;
                }
            }
        }


        /// <summary>
        /// Configure the miAudio interface for the local computer.
        /// </summary>
        /// <param name="tspParams">Softphone parameters, including the switch that has the extension.</param>
        public virtual void ConfigureMiAudio(TspParams tspParams)
        {
            lock (syncLock)
            {
                // A device with no softphone extension is accepted silently and gets no softphone.
                if (tspParams.SPExtension == null || tspParams.SPExtension == string.Empty)
                {
                    return; // accomodate devices with no softphone.
                }

                // GetSwitch accepts a name known to name2ip or a pending address. Anything else
                // yields null and the exception below.
                ISwitch switchObj = GetSwitch(tspParams.LocalSwitchIP);

                if (switchObj == null)
                {
                    throw new ApplicationException("The switch must be configured before miAudio");
                }

                switchObj.ReserveSoftphoneForUserOnComputer(tspParams.SPExtension, tspParams.LoginName, tspParams.ComputerName);

                // The extension is reserved before the softphone is created, and the new softphone
                // is then attached to this switch only.
                softphone = SoftPhone.CreateSoftPhone(tspParams);

                switchObj.SoftPhone = softphone;
            }
        }


        /// <summary>
        /// Gets the switch object from the switch IP address.
        /// </summary>
        /// <param name="switchIP">IP of the switch.</param>
        /// <returns></returns>
        public virtual ISwitch GetSwitch(string switchIP)
        {
            // A known name is looked up through its resolved IP. Pending switches are checked only
            // for names not in name2ip, so a name whose resolved switch is gone falls through to
            // the error and null.
            lock (syncLock)
            {
                if (name2ip.ContainsKey(switchIP))
                {
                    if (switches.ContainsKey(name2ip[switchIP]))
                    {
                        return switches[name2ip[switchIP]];
                    }
                }
                else if (pendingSwitches.ContainsKey(switchIP))
                {
                    return pendingSwitches[switchIP];
                }

                Log.LogError("TelephonyService", switchIP + " does not exists as a configured switch.");
                return null;
            }
        }

        public virtual ISwitch[] GetSwitches()
        {
            lock (syncLock)
            {
                // The resolved switches come first in the array, followed by the pending ones.
                ISwitch[] switchArray = new ISwitch[switches.Count + pendingSwitches.Count];
                switches.Values.CopyTo(switchArray, 0);
                pendingSwitches.Values.CopyTo(switchArray, switches.Count);
                return switchArray;
            }
        }


        /// <summary>
        /// Configure a <c>MiTAISwitchProxy</c> object.
        /// </summary>
        public virtual void ConfigureSwitch(string switchIP)
        {
            // Uses this server's IP and port, with demo mode off.
            ConfigureSwitch(new SwitchConfigParams(switchIP, serverIP, port, false));
        }

        /// <summary>
        /// Configure a <c>MiTAISwitchProxy</c> object.
        /// </summary>
        public void ConfigureSwitch(string switchIP, bool bDemo)
        {
            ConfigureSwitch(new SwitchConfigParams(switchIP, serverIP, port, bDemo));
        }

        /// <summary>
        /// Configure a <c>MiTAISwitchProxy</c> object.
        /// </summary>
        public void ConfigureSwitch(SwitchConfigParams switchParams)
        {
            lock (syncLock)
            {
                // The check uses the given address against keys that are resolved IPs. A name that
                // is also a resolved key is ignored, and so is a name already configured, resolved or pending.
                if (!switches.ContainsKey(switchParams.SwitchIP) && !name2ip.ContainsKey(switchParams.SwitchIP) && !pendingSwitches.ContainsKey(switchParams.SwitchIP))
                {
                    ISwitch newSwitch = SwitchFactory.CreateSwitch();

                    newSwitch.SoftPhone = softphone;

                    Log.LogInfo("TelephonyService", "Configuring switch " + switchParams.SwitchIP);


                    // When the resolved IP already has a switch, the given name only becomes
                    // another alias for it, and no new switch is registered.
                    if (switchParams.ResolvedSwitchIP.Length != 0 && switches.ContainsKey(switchParams.ResolvedSwitchIP))
                    {
                        name2ip.Add(switchParams.SwitchIP, switchParams.ResolvedSwitchIP);
                    }
                    else
                    {
                        // The handler is attached before Configure, so an availability event
                        // raised during configuration still reaches it.
                        newSwitch.SwitchAvailabilityChanged += new SwitchAvailabilityChangedHandler(OnSwitchAvailabilityChanged);

                        newSwitch.Configure(switchParams);
                        
                        // Without a resolved IP, the switch waits in pendingSwitches until its
                        // availability event resolves the address.
                        if (switchParams.ResolvedSwitchIP.Length == 0)
                        {
                            pendingSwitches.Add(newSwitch.IP, newSwitch);
                        }
                        else
                        {
                            // Already resolved: the switch is registered under the resolved IP at
                            // once, with its own address as the alias.
                            name2ip.Add(newSwitch.IP, switchParams.ResolvedSwitchIP);
                            switches.Add(switchParams.ResolvedSwitchIP, newSwitch);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Configure a bunch of switches as specified in the 
        /// configuration file.
        /// </summary>
        public virtual void ConfigureSwitches(string[] switchIPs)
        {
            lock (syncLock)
            {
                // The nested lock in ConfigureSwitch is on the same object, and Monitor locks are
                // re-entrant, so this does not deadlock.
                foreach (string switchIP in switchIPs)
                {
                    ConfigureSwitch(switchIP);
                }
            }
        }


        /// <summary>
        /// Removing a name drops only that alias, and the switch is shut down once no alias maps to
        /// its IP. For example, with names a and b both mapped to one switch, removing a keeps it
        /// running, and removing b then shuts it down. Pending switches are matched by their given
        /// address and shut down directly, and unknown names are ignored.
        /// </summary>
        public virtual void UnConfigureSwitches(string[] switchIPs)
        {
            lock (syncLock)
            {
                foreach (string switchIP in switchIPs)
                {
                    string ip;

                    if (switchIP != null && name2ip.ContainsKey(switchIP) && name2ip.TryGetValue(switchIP, out ip))
                    {
                        ISwitch switchObj;

                        if (switches.TryGetValue(ip, out switchObj))
                        {
                            name2ip.Remove(switchIP);

                            bool exists = false;
                            foreach (string ipVal in name2ip.Values)
                            {
                                if (ipVal == ip)
                                {
                                    exists = true;
                                    break;
                                }
                            }

                            if (!exists)
                            {
                                // Detached before removal and Shutdown, so the availability
                                // handler no longer runs for this switch.
                                switchObj.SwitchAvailabilityChanged -= new SwitchAvailabilityChangedHandler(OnSwitchAvailabilityChanged);
                                switches.Remove(ip);
                                switchObj.Shutdown();
                            }
                        }
                    }
                    else if (switchIP != null && pendingSwitches.ContainsKey(switchIP))
                    {
                        ISwitch pendingSwitch = pendingSwitches[switchIP];
                        pendingSwitch.SwitchAvailabilityChanged -= new SwitchAvailabilityChangedHandler(OnSwitchAvailabilityChanged);
                        pendingSwitches.Remove(switchIP);
                        pendingSwitch.Shutdown();
                    }
                }
            }
        }

        public void RefreshSwitches(string[] switchIPs)
        {
            lock (syncLock)
            {
                foreach (string switchIP in switchIPs)
                {
                    // Pending and unknown names give null and are skipped without any message.
                    ISwitch switchObj = GetSwitchFromName(switchIP);

                    if (switchObj != null)
                    {
                        switchObj.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the MiTAI proxy at this server's IP and port for the settings of the resolved
        /// switch. An unknown name gets a fresh SwitchCacheRefreshSettings instead.
        /// </summary>
        public ISwitchCacheRefreshSettings GetSwitchCacheRefreshSettings(string name)
        {
            ISwitchCacheRefreshSettings settings;

            lock (syncLock)
            {
                string ip = GetIPFromName(name);
                
                if (ip != null && ip != string.Empty)
                {
                    IMiTaiProxyConfigurator configurator = MiTaiProxyClient.GetMiTaiProxyConfigurator(serverIP, port);

                    settings = configurator.GetPbxCacheRefreshSettings(ip);
                }
                else
                {
                    settings = new SwitchCacheRefreshSettings();
                }
            }

            return settings;
        }

        /// <summary>
        /// An unknown name is ignored and nothing is sent to the proxy.
        /// </summary>
        public void SetSwitchCacheRefreshSettings(string name, ISwitchCacheRefreshSettings settings)
        {
            lock (syncLock)
            {
                string ip = GetIPFromName(name);

                if (ip != null && ip != string.Empty)
                {
                    IMiTaiProxyConfigurator configurator = MiTaiProxyClient.GetMiTaiProxyConfigurator(serverIP, port);

                    configurator.SetPbxCacheRefreshSettings(ip, settings);
                }
            }
        }

        /// <summary>
        /// Resolves the switch's own address through DNS and uses the first result. With no result,
        /// or when the address resolves to itself, nothing changes.
        /// </summary>
        private void OnSwitchAvailabilityChanged(object sender, SwitchAvailabilityChangedEventArgs e)
        {
            lock (syncLock)
            {
                ISwitch theSwitch = (ISwitch)sender;

                string[] ips = SyriFen.Networking.Dns.GetIPAddressesByName(theSwitch.IP);

                if (ips == null || ips.Length == 0)
                {
                    return;
                }

                string resolvedIP = ips[0];

                if (resolvedIP != null)
                {
                    if (!resolvedIP.Equals(theSwitch.IP))
                    {
                        // The alias is recorded, or overwritten, before deciding what to do with
                        // the switch itself.
                        name2ip[theSwitch.IP] = resolvedIP;

                        // Another switch already owns this IP, so this one is dropped from pending
                        // and shut down, and its name now points to the existing switch.
                        if (switches.ContainsKey(resolvedIP) && switches[resolvedIP] != theSwitch)
                        {
                            pendingSwitches.Remove(theSwitch.IP);
                            theSwitch.Shutdown();
                        }
                        else if (!switches.ContainsKey(resolvedIP))
                        {
                            // The switch is promoted: it learns its resolved IP, is registered
                            // under it and leaves pending. If it was already registered under that
                            // IP, only the alias above changes.
                            theSwitch.ResolvedIP = resolvedIP;

                            switches.Add(resolvedIP, theSwitch);
                            pendingSwitches.Remove(theSwitch.IP);
                        }
                    }
                }
            }
        }
    }
}
