/*
 * Static helpers for ACD shutters. GetAgent resolves the settings and telephony services and
 * returns the device at the default extension on the configured switch. GetServerIP joins the
 * configured server IP and port as "ip:port".
 */
using System;

using Microsoft.Win32;
using SyriFen.Framework;
using SyriFen.Telephony;

namespace SyriFen.YA3.Shutters.ACD
{
    public static class ACDUtility
    {
        public static Device GetAgent()
        {
            AppSettingsService appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

            //get device
            ITelephonyService teleService = (ITelephonyService)
                App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);
            
            return (Device)teleService.GetSwitch(appSettings.SwitchIP).
                GetDevice(appSettings.DefaultExtension);
        }
        
        public static string GetServerIP()
        {
            String ip = MainClass.YASettings["YAAccountInfo_ServerIP"];
            ip += ":";
            ip += MainClass.YASettings["YAAccountInfo_ServerPort"];
           
            return ip;
        }
    }
}
