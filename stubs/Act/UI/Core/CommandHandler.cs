// Stand-in for the ACT! SDK: Act.UI.Core.CommandHandler, the handler of a command URN.
namespace Act.UI.Core
{
	public delegate void CommandHandler(string command);
}
