// Stand-in for the event record of the native MiTAI phone-system library (see Module1.cs): what the
// library hands to the event callback for one monitor. Devices are given by number and name; the
// stand-in switch has no trunks, so trunk numbers are empty.

public class SXEvent
{
	public int Monitor;
	public int Type;
	public int State;
	public ushort Cause;
	public uint CallID;
	public int Time;
	public int Feature;
	public uint FeaturesAllowed;
	public string ThisDevice = "";
	public string CallingDevice = "";
	public string CalledDevice = "";
	public string ConnectedDevice = "";
	public string OtherDevice = "";
	public string OriginalDestDevice = "";
	public string TransferringDevice = "";
	public string DroppedDevice = "";
	public string DialledDigits = "";
	public string AcdGroupDevice = "";
	public string[] Parties = new string[0];
}
