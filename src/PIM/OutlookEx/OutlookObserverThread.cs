namespace SyriFen.PIM.OutlookEx
{
	using System;
	using System.Threading;

	public class OutlookObserverThread
	{
		/// <summary>
		/// Guards all fields below; every change is followed by PulseAll so both sides recheck.
		/// </summary>
		object sync = new object();
		bool reset = true;
		static TimeSpan defaultDuration = new TimeSpan(0, 0, 5);
		TimeSpan duration;
		bool enter;
		bool block;

		//
		// thread function
		//

		void Wait()
		{
			// Waits until Enter has been called and then no Reset or Leave arrives for a full
			// duration; each such call restarts the quiet period.
			lock (sync)
			{
				while (reset)
				{
					while (!enter)
						Monitor.Wait(sync);

					reset = false;
					block = false;
					// A reset during this timed wait sets reset again and loops, so bursts closer
					// than duration apart merge.
					Monitor.Wait(sync, duration);
				}

				// Set while OnDelay may run, so a later reset also calls OnReset.
				block = true;
			}
		}

		void Done()
		{
			lock (sync)
			{
				// Holds the thread after OnDelay until a Leave or Reset marks the cycle over.
				while (!reset)
					Monitor.Wait(sync);
			}
		}

		void Loop()
		{
			while (true)
			{
				Wait();
				OnDelay();
				Done();
			}
		}

		void StartThread()
		{
			Thread t = new Thread(new ThreadStart(Loop));
			t.Name = GetType().Name;
			// Background, so the endless loop never keeps the process alive.
			t.IsBackground = true;
			t.Start();
		}

		//
		// constructor
		//

		internal OutlookObserverThread()
		{
			duration = defaultDuration;
			// The thread starts in the constructor, before any derived constructor body runs.
			StartThread();
		}

		internal OutlookObserverThread(TimeSpan duration)
		{
			this.duration = duration;
			StartThread();
		}

		//
		// control methods
		//

		internal void Enter()
		{
			lock (sync)
			{
				enter = true;
				Monitor.PulseAll(sync);
			}
		}

		internal void Leave()
		{
			lock (sync)
			{
				if (!reset) // avoids doing this twice (can happen with nested calls, for example)
				{
					if (block) // avoids doing this twice (thread may be running)
						OnReset();

					reset = true;
				}

				// Clearing enter makes the thread wait for the next Enter before timing again.
				enter = false;
				Monitor.PulseAll(sync);
			}
		}

		//
		// event activation
		//

		protected void Reset()
		{
			// Like Leave but keeps enter set, so timing restarts at once.
			lock (sync)
			{
				if (!reset) // avoids doing this twice (can happen with nested calls, for example)
				{
					if (block) // avoids doing this twice (thread may be running)
						OnReset();

					reset = true;
				}
				Monitor.PulseAll(sync);
			}
		}

		//
		// virtual interface
		//

		protected virtual void OnDelay()
		{
		}

		protected virtual void OnReset()
		{
		}
	}
}
