namespace SyriFen.PIM.OutlookEx
{
	using MAPISharp;
	using System;

	public class OutlookObserver : OutlookObserverThread, ISyncObjectObserver
	{
		/// <summary>
		/// Nesting depth of OnEnter calls; only the outermost pair calls Enter and Leave.
		/// </summary>
		int count;

		public OutlookObserver() : base()
		{
		}

		public OutlookObserver(TimeSpan duration) : base(duration)
		{
		}

		//
		// ISyncObjectObserver implementation
		//
		// some outlook operations (such as send) may trigger intermittent store events, so we should
		// not react to microscopic changes (like a message being in the outbox momentarily)
		//
		// in order not to keep track of every single change, OnEnter and OnLeave must be matched
		// the end result is that changes that are less than the delay period apart, will be ignored
		//

		void ISyncObjectObserver.OnEnter()
		{
			// Not locked, so the callbacks are expected on one thread.
			if (count++ <= 0)
				Enter();
		}

		void ISyncObjectObserver.OnLeave()
		{
			// Count can drop below zero on unmatched leaves; the next OnEnter then skips Enter
			// until it rises above zero.
			if (--count <= 0)
				Leave();
		}
	}
}
