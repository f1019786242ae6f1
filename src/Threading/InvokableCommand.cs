/*
 * Runs one queued delegate on the ComponentThread, stores its return value, then signals the
 * waiting caller. An exception from the delegate is reported through ThreadingUtils and the
 * process is killed.
 */
using System;
using System.Diagnostics;

namespace SyriFen.Threading
{
	internal class InvokableCommand : ComponentThreadCommand
	{

		private DelegateAndArgs delAndArgs;
		private InvokableAsyncResult ar;

		internal InvokableCommand(DelegateAndArgs delegateAndArgs, InvokableAsyncResult asyncResult)
		{
			this.delAndArgs = delegateAndArgs;
			this.ar = asyncResult;
		}

		public override void Execute()
		{
			try
			{
				ar.SetAsyncState(delAndArgs.Delegate.DynamicInvoke(delAndArgs.GetArgs()));
				// Skips the signal when the result has already been disposed.
				if (!ar.IsDisposed) ar.Set();
			}

			catch (Exception e)
			{
				string exceptionString = e.GetType().Name + " invoking " + ThreadingUtils.GetDelegateFullName(delAndArgs.Delegate);
				ThreadingUtils.ReportException(delAndArgs.Delegate, new System.Reflection.TargetInvocationException(exceptionString, e));
				Process.GetCurrentProcess().Kill();
			}
		}
	}
}
