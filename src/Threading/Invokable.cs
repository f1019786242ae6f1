using System;
using System.Threading;
using System.ComponentModel;

namespace SyriFen.Threading
{
	/// <summary>
	/// Utilizes a ComponentThread to execute delegates sequentially.
	/// </summary>
	public class Invokable : System.ComponentModel.ISynchronizeInvoke
	{
		private readonly ComponentThread componentThread;

		/// <summary>
		/// Constructs an Invokable. By default, a new ComponentThread
		/// is created.
		/// </summary>
		public Invokable(string threadName)
		{
			this.componentThread = new ComponentThread(threadName);
			this.componentThread.Start();
		}

		/// <summary>
		/// Constructs an Invokable.
		/// </summary>
		/// <param name="thread">The ComponentThread executing the delegates.</param>
		public Invokable(ComponentThread thread)
		{
			this.componentThread = thread;
		}

		/// <summary>
		/// Use the ISynchronizedInvoke EndInvoke method using an IAsyncResult returned
		/// from this class's BeginInvoke method. This method will block until the work is done or else
		/// return immediately if the work is complete.
		/// </summary>
		/// <param name="result">The IAsyncResult returned by the BeginInvoke method</param>
		/// <returns>The return value of the method being invoked</returns>
		public object EndInvoke(IAsyncResult result)
		{
			lock (componentThread)
			{
				InvokableAsyncResult ar = (InvokableAsyncResult)result;
				// Blocks with no timeout until the worker signals completion, and leaves the
				// synchronization context before the wait.
				ar.AsyncWaitHandle.WaitOne(-1, true);

				object returnValue = ar.AsyncState;
				// Disposing the result closes the event, so the same IAsyncResult cannot be passed
				// to EndInvoke a second time.
				ar.Dispose();

				return returnValue;
			}
		}

		/// <summary>
		/// Performs the invoke. This will execute the specified delegate method on 
		/// the thread constructed for this Invokable class.
		/// </summary>
		/// <param name="method">Method to execute on the ComponentThread.</param>
		/// <param name="args">Array of parameters to pass to the <c>method</c>.</param>
		/// <returns>Value returned by the invoked <c>method</c>.</returns>
		public object Invoke(Delegate method, params object[] args)
		{
			if (method == null) throw new ArgumentNullException("method");

			// The lock is held for the whole round trip, so callers on other threads run one at a
			// time. A delegate that calls Invoke on this object from the worker thread skips the
			// queue and the lock, because InvokeRequired is false there.
			if (InvokeRequired)
			{
				lock (componentThread)
				{
					IAsyncResult ar = BeginInvoke(method, args);
					return this.EndInvoke(ar);
				} // lock
			}
			else
			{
				// A call made on the worker thread runs inline, because queueing it would wait
				// forever on itself.
				return method.DynamicInvoke(args);
			}
		}

		/// <summary>
		/// Determines whether the caller is on a thread other than the ComponentThread.
		/// </summary>
		public bool InvokeRequired
		{
			get
			{
				return Thread.CurrentThread != this.componentThread._Thread;
			}
		}

		/// <summary>
		/// Queues Method for execution on the ComponentThread and returns without waiting.
		/// EndInvoke must be called to retrieve the return value of Method. Failure to call EndInvoke
		/// will result in a leak.
		/// </summary>
		/// <param name="method">The method to invoke</param>
		/// <param name="args">The arguments to provide to method</param>
		/// <returns>Async result to pass to EndInvoke</returns>
		public IAsyncResult BeginInvoke(Delegate method, params object[] args)
		{
			if (method == null) throw new ArgumentNullException("method");

			ManualResetEvent mre = new ManualResetEvent(false);

			InvokableAsyncResult ar = new InvokableAsyncResult(mre);
			DelegateAndArgs delAndArgs = new DelegateAndArgs(method, args);
			InvokableCommand command = new InvokableCommand(delAndArgs, ar);

			// Post throws if the thread is not running. The event created above is then never
			// disposed.
			this.componentThread.Post(command);

			return ar;
		}
	}
}
