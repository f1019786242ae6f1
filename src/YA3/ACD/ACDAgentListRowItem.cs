using System;

namespace SyriFen.YA3.ACD
{
	/// <summary>
	/// Row of the agent and supervisor lists: one label with the entity's text, which passes its
	/// clicks on to the list like the forwarding sheet's rows do.
	/// </summary>
	internal class ACDAgentListRowItem : SyriFen.YA3.ConfigurationWindow.CallForwardingPropertySheetListRowItem
	{
		public ACDAgentListRowItem(string text) : base(text)
		{
		}
	}
}
