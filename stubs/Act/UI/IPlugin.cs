// Stand-in for the ACT! SDK: Act.UI.IPlugin, what ACT! calls on a plug-in it loads.
namespace Act.UI
{
	public interface IPlugin
	{
		void OnLoad(ActApplication app);
		void OnUnLoad();
	}
}
