using System;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Library;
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

		/// <summary>
		/// A UI thread shut down while a delegate run on it calls Execute ends: the call is refused
		/// as after a shutdown. The thread's loop gets an application domain of its own, as Mono's
		/// Windows Forms lets the loops of other tests' windows take its messages.
		/// </summary>
		[Fact]
		public void AUIThreadShutDownWhileItsDelegateCallsExecuteEnds()
		{
			AppDomain domain = AppDomain.CreateDomain("UIThreadUser", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				UIThreadUser user = (UIThreadUser)domain.CreateInstanceAndUnwrap(typeof(UIThreadUser).Assembly.FullName, typeof(UIThreadUser).FullName);
				Assert.True(user.ShutDownWhileADelegateCallsExecute());
			}
			finally
			{
				TestRun.Unload(domain);
			}
		}
	}

	/// <summary>A user of a UI thread of the client's library.</summary>
	public class UIThreadUser : MarshalByRefObject
	{
		/// <summary>Gives whether the shutdown ended and the delegate's call was refused.</summary>
		public bool ShutDownWhileADelegateCallsExecute()
		{
			UIThread ui = new UIThread("ThreadingTests");
			ManualResetEvent running = new ManualResetEvent(false);
			Exception refused = null;
			Thread caller = new Thread(delegate()
			{
				ui.Execute(new MethodInvoker(delegate
				{
					running.Set();
					Thread.Sleep(500);
					try
					{
						ui.Execute(new MethodInvoker(delegate { }));
					}
					catch (ApplicationException e)
					{
						refused = e;
					}
				}));
			});
			caller.IsBackground = true;
			caller.Start();
			running.WaitOne();
			Thread shutdown = new Thread(ui.Shutdown);
			shutdown.IsBackground = true;
			shutdown.Start();
			return shutdown.Join(10000) && refused != null;
		}
	}
}
