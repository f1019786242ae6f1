/*
 * Lets only one delegate run at a time across threads; a newer caller asks the running one to stop
 * and waits its turn. Execute sets Stop, displaces any earlier waiter by interrupting it, and
 * sleeps until the running call ends and hands Exec over; a displaced waiter returns without
 * running. PollStop makes the same request but pumps messages while waiting and passes on any turn
 * it receives. Running code reads Interrupted to learn it should quit.
 */
using System.Threading;
using System.Windows.Forms;

namespace SyriFen.Library
{
	public class InterruptableMethodInvoker
	{
		private readonly object Sync = new object();

		private Thread Wait;
		private Thread Exec;
		private bool Stop;

		public bool Interrupted
		{
			get
			{
				lock (Sync)
					return Stop;
			}
		}

		public void Execute(InterruptableMethod process)
		{
			Monitor.Enter(Sync);
			// A nested call from the running thread runs at once.
			if(Exec == Thread.CurrentThread)
			{
				Monitor.Exit(Sync);
				if(process != null)
					process(this);
				return;
			}

			try
			{
				if(Exec != null)
				{
					Stop = true;

					if(Wait != null) // only notify once
						Wait.Interrupt();

					Wait = Thread.CurrentThread;
					Monitor.Exit(Sync);
					try 
					{ 
						Thread.Sleep(Timeout.Infinite); 
					}
					catch (ThreadInterruptedException) {}
					finally { Monitor.Enter(Sync); }

					if(Exec != Thread.CurrentThread)
						return;
				}

				Exec = Thread.CurrentThread;
				Stop = false;

				Monitor.Exit(Sync);
				try
				{
					if(process != null)
						process(this);
				}
				finally
				{
					Monitor.Enter(Sync);
					if(Wait != null)
						Wait.Interrupt();

					Exec = Wait;
					Wait = null;
				}
			}
			finally
			{
				Monitor.Exit(Sync);
			}
		}
		public void PollStop()
		{
			Monitor.Enter(Sync);
			if(Exec == Thread.CurrentThread)
			{
				Monitor.Exit(Sync);
				return;
			}

			if(Exec != null)
			{
				Stop = true;

				if(Wait != null) // only notify once
					Wait.Interrupt();

				Wait = Thread.CurrentThread;
				Monitor.Exit(Sync);
				try 
				{ 
					while (true)
					{
						System.Windows.Forms.Application.DoEvents();
						Thread.Sleep(0);
					}
				}
				catch (ThreadInterruptedException) {}

				lock (Sync)
				{
					if(Exec == Thread.CurrentThread)
					{
						if(Wait != null)
							Wait.Interrupt();

						Exec = Wait;
						Wait = null;
					}
				}
			}
			else
			{
				Monitor.Exit(Sync);
			}
		}

	}
}
