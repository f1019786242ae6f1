// Stand-in for AddinExpress.SmartTag.ADXSmartTagActionImpl (Add-in Express smart tag framework). The action object Word calls: verb n is the n-th action (from 1) over the module's smart tags, in order.
using System;
using Add_inExpress.Microsoft_Word_XP.SmartTags;

namespace AddinExpress.SmartTag
{
	public class ADXSmartTagActionImpl : ISmartTagAction
	{
		private readonly ADXSmartTagModule module;

		public ADXSmartTagActionImpl(Type moduleType)
		{
			module = (ADXSmartTagModule)Activator.CreateInstance(moduleType);
		}

		public void InvokeVerb(int VerbID, string ApplicationName, object Target, string Text)
		{
			int verb = 0;
			foreach (ADXSmartTag tag in module.SmartTags)
			{
				foreach (ADXSmartTagAction action in tag.Actions)
				{
					if (++verb == VerbID)
					{
						action.OnClick(new ADXSmartTagActionEventArgs(Text));
						return;
					}
				}
			}
		}
	}
}
