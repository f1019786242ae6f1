/*
 * Exposes three read-only hardware identifier strings: CPU, disk serial, MAC address.
 */
namespace SyriFen.Licensing
{
	public interface IMachineIdentity
	{
		string CPUId{get;}
		string HDDSerial{get;}
		string MACAddress{get;}
	}
}
