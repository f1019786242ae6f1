// Stand-in for the ACT! SDK: Act.UI.Core.CommandBars, the command bars of the window by name.
using System.Collections.Generic;

namespace Act.UI.Core
{
	public class CommandBars : List<CommandBar>
	{
		public CommandBar this[string name]
		{
			get
			{
				foreach (CommandBar bar in this)
				{
					if (bar.Name == name)
						return bar;
				}
				return null;
			}
		}
	}
}
