// Stand-in for Add_inExpress.Microsoft_Word_XP.SmartTags.ISmartTagRecognizerSite (the Office smart tag interfaces through which Word calls a smart tag library). Word's side: it receives each recognized term.
namespace Add_inExpress.Microsoft_Word_XP.SmartTags
{
	public interface ISmartTagRecognizerSite
	{
		void CommitSmartTag(string SmartTagName, int Start, int Length);
	}
}
