// Stand-in for Add_inExpress.Microsoft_Word_XP.SmartTags.ISmartTagRecognizer (the Office smart tag interfaces through which Word calls a smart tag library). Word hands it the text to scan.
namespace Add_inExpress.Microsoft_Word_XP.SmartTags
{
	public interface ISmartTagRecognizer
	{
		void Recognize(string Text, int LocaleID, ISmartTagRecognizerSite RecognizerSite);
	}
}
