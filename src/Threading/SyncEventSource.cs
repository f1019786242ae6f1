using System;
using System.Windows.Forms;

namespace SyriFen.Threading
{
	/// <summary>
	/// Synchronous event source, which wraps event and guarantees
	/// it will always be called on correct thread with additionnal checks.
	/// 
	/// Each handler of the event is called according to its target:
	/// 1) target is a Control: the handler is invoked on the control's thread
	/// 2) target is an IUIThreadUser and the handler carries UIThreadUserAttribute:
	///    the handler is invoked on the thread of the user's control
	/// 3) target is an Invokable: the handler is invoked on the Invokable's thread
	/// 4) otherwise the handler is called directly on the firing thread
	/// </summary>
	public class SyncEventSource
	{
		public SyncEventSource()
		{
		}

		public void Fire(MulticastDelegate evt, params object[] args)
		{
			if (evt != null)
			{
				// Every handler is dispatched one at a time on the firing thread. Handlers that
				// are marshalled block this loop until they have run on their own thread.
				Delegate[] invocation = evt.GetInvocationList();
				foreach (Delegate handler in invocation)
				{
					EventSourceCommand command = new EventSourceCommand(new DelegateAndArgs(handler, args));
					command.Execute();
				}
			}
		}
	}
}
