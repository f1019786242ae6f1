// Stand-in for the ACT! SDK: Act.UI.Core.CommandBarControlCollection, the items of a command bar, found by URN at any depth.
using System.Collections.Generic;

namespace Act.UI.Core
{
	public class CommandBarControlCollection : List<CommandBarControl>
	{
		public CommandBarControl this[string command]
		{
			get
			{
				foreach (CommandBarControl control in this)
				{
					CommandBarControl found = control.Find(command);
					if (found != null)
						return found;
				}
				return null;
			}
		}
	}
}
