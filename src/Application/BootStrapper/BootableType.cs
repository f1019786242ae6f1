/*
 * Tells bootable services apart from bootable modules.
 */
namespace SyriFen.Application.BootStrapper
{
	public enum BootableType
	{
		Service = 0,
		Module  = 1,
	}
}
