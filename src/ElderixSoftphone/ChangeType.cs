/*
 * Defines whether a sound device was added or removed.
 */
namespace SyriFen.ElderixSoftphone
{
	public enum ChangeType
	{
		Remove,
		Added
	}
}
