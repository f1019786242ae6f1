/*
 * Hooked or unhooked state of a dialog; Undefined is -1, outside both real states.
 */
namespace SyriFen.Application
{
	public enum DialogHookState
	{
		Undefined = -1,
		Hooked = 0,
		Unhooked = 1
	}
}
