// Stand-in for the ACT! SDK: the explorer window of ACT! and its command bars; "Connected Menus" has the Tools menu (act-ui://com.act/application/menu/tools).
using Act.UI.Core;

namespace Act.UI
{
	public class ActExplorer
	{
		private readonly CommandBars commandBars = new CommandBars();

		public ActExplorer()
		{
			CommandBar menus = new CommandBar("Connected Menus");
			CommandBarControl menu = new CommandBarControl("Menu", "act-ui://com.act/application/menu");
			menu.AddSubItem(new CommandBarControl("Tools", "act-ui://com.act/application/menu/tools"), 0);
			menus.ControlCollection.Add(menu);
			commandBars.Add(menus);
		}

		public CommandBars CommandBarCollection
		{
			get { return commandBars; }
		}
	}
}
