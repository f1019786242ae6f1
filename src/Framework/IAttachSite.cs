namespace SyriFen.Framework
{
	/// <summary>
	/// A window that lines up attached windows along its border.
	/// </summary>
	public interface IAttachSite
	{
		void Attach(IAttachable a);

		void Detach(IAttachable a);

		void Refresh();

		bool NeedsRefresh { get; }
	}
}
