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
			Invokable invokable = new Invokable("ThreadingTests");
			object result = null;
			Func<object> inner = delegate { return 42; };
			Thread caller = new Thread(delegate() { result = invokable.Invoke(new Func<object>(delegate { return invokable.Invoke(inner); })); });
			caller.IsBackground = true;
			caller.Start();
			Assert.True(caller.Join(10000));
			Assert.Equal(42, result);
		}
	}
}
