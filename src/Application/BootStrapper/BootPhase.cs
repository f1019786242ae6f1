/*
 * Startup phases, with begin and end marks for services, for modules and for the whole run.
 */
namespace SyriFen.Application.BootStrapper
{
	public enum BootPhase
	{
		ServicesBegin = 0,
		ServicesEnd   = 1,
		ModulesBegin  = 2,
		ModulesEnd    = 3,
		Begin		  = 4,
		End			  = 5
	};
}
