/*
 * Declares per-switch administration keyed by pbxIP: opening, refreshing and closing a switch
 * monitor, reading and writing cached line info per DN, softphone login and logout, and cache
 * refresh settings.
 */
namespace SyriFen.Telephony.MiTai
{
	public interface IMiTaiProxyConfigurator
	{
			void OpenPbxMonitor(string pbxIP);
			void ClosePbxMonitor(string pbxIP);
			/// <summary>
			/// Returns the cached info and passes back initEvents through out, but the setter
			/// stores only the info list.
			/// </summary>
			System.Collections.ArrayList GetCachedLineInfoForDevice(string pbxIP, string DN, 
				out System.Collections.ArrayList initEvents);
			void SetCachedLineInfoForDevice(string pbxIP, string DN, 
				System.Collections.ArrayList info);				
			void Login(string loginName, string computerName, string pbxIP, string softphoneDN);			
			void Logout(string loginName, string computerName, string pbxIP, string softphoneDN);
			void RefreshPbxMonitor(string pbxIP);
			ISwitchCacheRefreshSettings GetPbxCacheRefreshSettings(string pbxIP);
			void SetPbxCacheRefreshSettings(string pbxIP, ISwitchCacheRefreshSettings settings);
			bool OpenPbxMonitor2(string pbxIP);
	}
}
