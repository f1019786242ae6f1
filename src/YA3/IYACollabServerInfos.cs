/*
 * Describes one collaboration server: numeric id, address, a ports string, label, and two separate
 * concurrent-user limits.
 */
namespace SyriFen.YA3
{
    public interface IYACollabServerInfos
    {        
        int ID { get; set; }
        string ServerIP { get; set; }
        string Ports { get; set; }
        string Label { get; set; }
        int MaxConcurrentUsers { get; set; }
        int MaxConcurrentUsersCollab { get; set;  }
    }
}
