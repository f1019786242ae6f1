using System;
using System.Timers;

namespace SyriFen.Telephony
{
	/// <summary>
	/// A service for managing the time.
	/// </summary>
	public class TimerService
	{
		private readonly System.Timers.Timer timer;
		private static TimerService s_instance;

		private TimerService()
		{
			timer = new System.Timers.Timer(1000);
		}

		public static TimerService Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new TimerService();
				}
				return s_instance;
			}
		}

		public void Initialize()
		{
			lock(this)
			{
				// Elapsed repeats every 1000 ms until Shutdown.
				timer.AutoReset = true;
				timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
				timer.Start();
			}
		}

		public void Shutdown()
		{
			lock(this)
			{
				// An equal delegate for the same method and instance removes Initialize's handler.
				timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
				timer.Stop();
				timer.Close();
			}
		}

		/// <summary>
		/// Thread unsafe access to the time.
		/// </summary>
		private TimeSpan currentTime = new TimeSpan(0);

		private void timer_Elapsed(Object sender, ElapsedEventArgs e)
		{
			lock(this)
			{
				// Elapsed runs on thread-pool threads, so ticks share the reader's lock.
				currentTime = currentTime.Add(TimeSpan.FromSeconds(1));
			}
		}

		/// <summary>
		/// Thread safe access to the current time.
		/// </summary>
		public TimeSpan CurrentTime
		{
			get
			{
				TimeSpan ret;
				lock (this)
				{
					// Copying under the lock keeps the 64-bit read whole.
					ret = currentTime;
				}
				return ret;
			}
		}
	}
}
