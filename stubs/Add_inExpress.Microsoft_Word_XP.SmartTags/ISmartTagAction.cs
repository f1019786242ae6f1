// Stand-in for Add_inExpress.Microsoft_Word_XP.SmartTags.ISmartTagAction (the Office smart tag interfaces through which Word calls a smart tag library). Word calls a verb of a recognized term.
namespace Add_inExpress.Microsoft_Word_XP.SmartTags
{
	public interface ISmartTagAction
	{
		void InvokeVerb(int VerbID, string ApplicationName, object Target, string Text);
	}
}
