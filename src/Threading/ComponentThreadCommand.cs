namespace SyriFen.Threading
{
	/// <summary>
	/// Base class of commands to be queued to ComponentThreads
	/// </summary>
	public abstract class ComponentThreadCommand
	{
		/// <summary>
		/// This method is called by the thread to which this command is posted. It
		/// is up to the derived class to implement work that will be done in the
		/// thread.
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// Subclasses supply Execute, which runs on the thread that executes the command.
		/// </summary>
		protected ComponentThreadCommand()
		{
		}
	}
}
