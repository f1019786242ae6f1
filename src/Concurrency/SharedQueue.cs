using System;
using System.Collections;
using System.Threading;

namespace SyriFen.Concurrency
{
	/// <summary>
	/// A queue shared between threads: Dequeue waits until an item has been enqueued.
	/// </summary>
	public class SharedQueue
	{
		private readonly Queue queue = new Queue();

		public void Enqueue(object item)
		{
			lock (queue)
			{
				queue.Enqueue(item);
				Monitor.Pulse(queue);
			}
		}

		/// <summary>
		/// Removes and returns the oldest item, blocking while the queue is empty.
		/// </summary>
		public object Dequeue()
		{
			lock (queue)
			{
				while (queue.Count == 0)
				{
					Monitor.Wait(queue);
				}
				return queue.Dequeue();
			}
		}

		public int Count
		{
			get
			{
				lock (queue)
				{
					return queue.Count;
				}
			}
		}
	}
}
