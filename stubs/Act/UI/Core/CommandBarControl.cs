// Stand-in for the ACT! SDK: Act.UI.Core.CommandBarControl, a menu or toolbar item with its sub-items, named by URN.
using System.Collections.Generic;

namespace Act.UI.Core
{
	public class CommandBarControl
	{
		public enum ItemDisplayStyle
		{
			Default = 0,
			TextOnly = 1,
			ImageOnly = 2,
			ImageAndText = 3
		}

		public readonly List<CommandBarControl> SubItems = new List<CommandBarControl>();

		public CommandBarControl(string text, string command)
		{
			Text = text;
			Command = command;
		}

		public string Text { get; set; }

		public string Command { get; private set; }

		public ItemDisplayStyle DisplayStyle { get; set; }

		public bool HasSeparator { get; set; }

		public void AddSubItem(CommandBarControl control, int index)
		{
			SubItems.Insert(System.Math.Min(index, SubItems.Count), control);
		}

		public void RemoveSubItem(CommandBarControl control)
		{
			SubItems.Remove(control);
		}

		internal CommandBarControl Find(string command)
		{
			if (Command == command)
				return this;
			foreach (CommandBarControl item in SubItems)
			{
				CommandBarControl found = item.Find(command);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
