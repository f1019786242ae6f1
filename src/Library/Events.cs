using System;
using System.Threading;

using SyriFen.Application;

namespace SyriFen.Library
{
	/// <summary>
	/// Raises events to each subscriber: a subscriber that is a window gets the call on the UI
	/// thread (UIEventHandler), any other is called directly. A failing subscriber is logged and
	/// the others still get the event.
	/// </summary>
	public sealed class Events
	{
		private static readonly IEventHandler uiEventHandler = new UIEventHandler();

		private Events()
		{
		}

		/// <summary>
		/// Calls every subscriber before returning; a null delegate does nothing.
		/// </summary>
		public static void Fire(Delegate d, params object[] args)
		{
			if (d == null)
			{
				return;
			}
			foreach (Delegate sink in d.GetInvocationList())
			{
				Invoke(sink, args);
			}
		}

		/// <summary>
		/// Calls every subscriber on a pool thread and returns at once.
		/// </summary>
		public static void FireAsync(Delegate d, params object[] args)
		{
			if (d == null)
			{
				return;
			}
			foreach (Delegate sink in d.GetInvocationList())
			{
				ThreadPool.QueueUserWorkItem(delegate { Invoke(sink, args); });
			}
		}

		/// <summary>
		/// Names the subscriber of a handler by the type that holds its method, without dots,
		/// so it can stand in a dotted counter name; an empty handler gives "None".
		/// </summary>
		public static string GetSubscriberName(Delegate d)
		{
			if (d == null)
			{
				return "None";
			}
			Type subscriber = d.Target != null ? d.Target.GetType() : d.Method.DeclaringType;
			return subscriber.FullName.Replace(".", "_").Replace("+", "_");
		}

		private static void Invoke(Delegate sink, object[] args)
		{
			try
			{
				if (sink.Target != null && uiEventHandler.CanInvoke(sink.Target))
				{
					uiEventHandler.Invoke(sink, args);
				}
				else
				{
					sink.DynamicInvoke(args);
				}
			}
			catch (Exception e)
			{
				Log.LogError("Events", "Error calling a delegate on the invocation list", e);
			}
		}
	}
}
