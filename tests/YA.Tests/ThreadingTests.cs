using System;
using System.Threading;
using SyriFen.Threading;
using Xunit;

namespace YA.Tests
{
	public class ThreadingTests
	{
		/// <summary>
		/// A delegate run on an Invokable's thread for a caller on another thread may itself call
		/// Invoke on that Invokable: the inner call runs in place.
		/// </summary>
		[Fact]
		public void ADelegateInvokedFromAnotherThreadCanInvokeOnTheSameInvokable()
		{
			ComponentThread thread = new ComponentThread("ThreadingTests");
			thread.Start();
			// Post refuses commands until the thread runs.
			while (!thread.IsRunning)
				Thread.Sleep(10);
			Invokable invokable = new Invokable(thread);
			object result = null;
			Func<object> inner = delegate { return 42; };
			Thread caller = new Thread(delegate()
			{
				try
				{
					result = invokable.Invoke(new Func<object>(delegate { return invokable.Invoke(inner); }));
				}
				catch (Exception e)
				{
					result = e;
				}
			});
			caller.IsBackground = true;
			caller.Start();
			Assert.True(caller.Join(10000));
			Assert.Equal(42, result);
		}
	}
}
