/*
 * Says whether a bootable item is being initialized or shut down.
 */
namespace SyriFen.Application.BootStrapper
{
	public enum BootAction
	{
		Initialize = 0,
		Shutdown   = 1,
	}
}
