using System;

namespace SyriFen.Diagnostics
{
	/// <summary>
	/// Measures the time between MarkStart and MarkStop.
	/// </summary>
	public class Stopwatch
	{
		private readonly System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

		public void MarkStart()
		{
			watch.Reset();
			watch.Start();
		}

		public void MarkStop()
		{
			watch.Stop();
		}

		/// <summary>
		/// Seconds between the last MarkStart and MarkStop.
		/// </summary>
		public double Duration
		{
			get
			{
				return watch.Elapsed.TotalSeconds;
			}
		}
	}
}
