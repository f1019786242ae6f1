// Stand-in for AddinExpress.SmartTag.ADXSmartTagRecognizerImpl (Add-in Express smart tag framework). The recognizer Word calls: it creates the module and lets each smart tag scan the text.
using System;
using Add_inExpress.Microsoft_Word_XP.SmartTags;

namespace AddinExpress.SmartTag
{
	public class ADXSmartTagRecognizerImpl : ISmartTagRecognizer
	{
		private readonly ADXSmartTagModule module;

		public ADXSmartTagRecognizerImpl(Type moduleType)
		{
			module = (ADXSmartTagModule)Activator.CreateInstance(moduleType);
		}

		public void Recognize(string Text, int LocaleID, ISmartTagRecognizerSite RecognizerSite)
		{
			foreach (ADXSmartTag tag in module.SmartTags)
				tag.OnRecognize(new ADXSmartTagRecognizeEventArgs(Text, module.NamespaceURI + "#" + tag.ADXTag, RecognizerSite));
		}
	}
}
