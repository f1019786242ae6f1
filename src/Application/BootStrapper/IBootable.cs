/*
 * An item that can be initialized and shut down, identified by a string Id.
 */
namespace SyriFen.Application.BootStrapper
{
	public interface IBootable
	{
        void Initialize();
        void Shutdown();
        string Id { get; }
	}
}
