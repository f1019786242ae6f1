namespace SyriFen.PIM.Threading
{
	/// <summary>
	/// This implements an OLE COM apartment.
	/// </summary>

	public class ComApartment : IApartment
	{
		/// <summary>
		/// Constructor.
		/// </summary>

		public ComApartment(string name)
		{
			thread = new ComThread(name);
		}

		/// <summary>
		/// Invokes the handler on an arbitrary thread and waits for its completion.
		/// </summary>

		public void Invoke(SimpleHandler handler)
		{
			// Post then Wait blocks the caller until the queue drains and the thread goes idle,
			// not just until this handler ends.
			thread.Post(handler);
			thread.Wait();
		}

		/// <summary>
		/// Shuts down the COM apartment.
		/// </summary>

		public void Close()
		{
			// Quit queues the stop behind pending handlers; Wait returns once the loop has ended.
			thread.Quit();
			thread.Wait();
		}

		private readonly ComThread thread;
	}

	/// <summary>
	/// Implements an apartment model (factory) for COM apartments.
	/// </summary>

	public class ComApartmentModel : IApartmentModel
	{
		public IApartment Create(string name)
		{
			return new ComApartment(name);
		}
	}
}
