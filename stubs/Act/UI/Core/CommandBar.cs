// Stand-in for the ACT! SDK: Act.UI.Core.CommandBar, a menu bar or toolbar.
namespace Act.UI.Core
{
	public class CommandBar
	{
		private readonly CommandBarControlCollection controls = new CommandBarControlCollection();

		public CommandBar(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public CommandBarControlCollection ControlCollection
		{
			get { return controls; }
		}
	}
}
