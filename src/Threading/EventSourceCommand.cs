using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;

namespace SyriFen.Threading
{
	/// <summary>
	/// Delivers an event to its handler on the thread the handler requires.
	/// </summary>
	internal class EventSourceCommand : ComponentThreadCommand
	{
		private DelegateAndArgs delAndArgs;

		internal EventSourceCommand(DelegateAndArgs delegateAndArgs)
		{
			this.delAndArgs = delegateAndArgs;
		}

		public override void Execute()
		{
			processEvent(this.delAndArgs);
		}

		private static void performInvoke(DelegateAndArgs es, Control c)
		{
			if (c.InvokeRequired)
			{
				try
				{
					// Invoke blocks this thread until the control's UI thread has run the handler.
					// A control disposed during the wait is ignored without a report.
					c.Invoke(es.Delegate, es.GetArgs());
				}
				catch(ObjectDisposedException)
				{
				}
				catch(TargetInvocationException)
				{
					throw;
				}
				catch(Exception ex)
				{
					// Invoke rethrows the handler's exception unwrapped, so it is wrapped here to be reported.
					throw new TargetInvocationException(ex);
				}
			}
			else
			{
				// InvokeRequired also returns false when the control's handle has been
				// destroyed while this command was queued, or has not been created yet.
				if (c.Disposing) return;
				if (c.IsDisposed) return;
				if (!c.IsHandleCreated) return;

				// Running here means the caller is already on the control's thread, so the handler
				// is called directly.
				es.Delegate.DynamicInvoke(es.GetArgs());
			}
		}

		private static void processEvent(DelegateAndArgs es)
		{
			try
			{
				if (es.Delegate.Target is System.Windows.Forms.Control)
				{
					System.Windows.Forms.Control c = (System.Windows.Forms.Control)es.Delegate.Target;

					performInvoke(es,c);
				}
				else if (es.Delegate.Target is IUIThreadUser && es.Delegate.Method.GetCustomAttributes(typeof(UIThreadUserAttribute), true).Length > 0)
				{
					System.Windows.Forms.Control c = (es.Delegate.Target as IUIThreadUser).Control;
					performInvoke(es, c);
				}
				else if (es.Delegate.Target is Invokable)
				{
					(es.Delegate.Target as System.ComponentModel.ISynchronizeInvoke).Invoke(es.Delegate, es.GetArgs());
				}
				else 
				{
					es.Delegate.DynamicInvoke(es.GetArgs());
				}
			}

			catch (TargetInvocationException e)
			{
				// An exception thrown inside the handler is reported and the firing loop goes on.
				ThreadingUtils.ReportException(es.Delegate, e);
			}

			// this is fatal- target thread won't call delegate
			catch (Exception e)
			{
				String exStr = e.GetType().Name + " calling delegate " + ThreadingUtils.GetDelegateFullName(es.Delegate);
				ThreadingUtils.ReportException(es.Delegate, new TargetInvocationException(exStr, e));
				// Any other failure means the handler could not be dispatched at all, so it is
				// reported and the whole process is then killed.
				Process.GetCurrentProcess().Kill();
			}
		}
	}
}
