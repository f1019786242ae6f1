// Stand-in for the ACT! SDK: Act.UI.Core.CommandBarButton, a menu item that runs a command.
using System.Drawing;

namespace Act.UI.Core
{
	public class CommandBarButton : CommandBarControl
	{
		public CommandBarButton(string text, string toolTipText, Image image, string command, string commandArgument, object tag) : base(text, command)
		{
			ToolTipText = toolTipText;
		}

		public string ToolTipText { get; set; }
	}
}
