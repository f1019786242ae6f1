// Stand-in for the ACT! SDK: Act.UI.Core.RegisterType, how a handler is registered for a command.
namespace Act.UI.Core
{
	public enum RegisterType
	{
		AddHandler = 0,
		ReplaceHandler = 1
	}
}
