using System.Collections;
using System.Threading;

namespace SyriFen.Library
{
	/// <summary>
	/// A queue shared between threads: Dequeue waits until an item is there.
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

		public void Clear()
		{
			lock (queue)
			{
				queue.Clear();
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
