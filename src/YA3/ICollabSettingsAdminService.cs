/*
 * Declares collaboration server administration: sink subscription, set, remove and list of
 * IYACollabServerInfos, three license quantities (overall, full and video-only), and a license
 * update call that reports success as a bool.
 */
using SyriFen.Telephony;

namespace SyriFen.YA3
{
    public interface ICollabSettingsAdminService
    {
        void SubscribeToChanges(CollabSettingsAdminEventSink sink);

        void UnSubscribeToChanges(CollabSettingsAdminEventSink sink);

        void SetCollabServers(IYACollabServerInfos[] info);

        void RemoveCollabServers(IYACollabServerInfos[] info);

        IYACollabServerInfos[] GetCollabServers();

        int GetLicenseQuantity();

        int GetLicenseFullQuantity();

        int GetLicenseVideoOnlyQuantity();

        bool UpdateCollabServersLicenses();
        
    }
}
