using System;
using System.Threading;

namespace SyriFen.PIM
{
    /// <summary>
    /// Simple queue that allows us to signal enqueing and dequeing.
    /// </summary>
	class RichQueue
	{
		public RichQueue()
		{
			items = new object[16];
		}

		readonly object sync = new object();
        /// <summary>
        /// Separate reader and writer locks let at most one reader and one writer wait on sync at a
        /// time, so a Pulse always wakes the opposite side.
        /// </summary>
        readonly object readingSync = new object();
        readonly object writingSync = new object();
		int offset;
		int extent;
		int length;
		bool open = true;

		object[] items;

		void Move(ref int n)
		{
			n = (n + 1) % items.Length;
		}

		public object Dequeue()
		{
            lock(readingSync)
            {
				lock(sync)
				{
					// A single wait, not a loop: a reader woken by Close or a spurious wakeup with
					// nothing queued returns null.
					if(open && length <= 0)
						Monitor.Wait(sync);
					// After Close, items still queued are drained before null is returned.
					if(length > 0)
					{
						object item = items[offset];
						Move(ref offset);
						length--;
						Monitor.Pulse(sync);
						return item;
					}
				}
            }
            return null;
        }

		/// <returns>
		/// <c>true</c> if the object was successfully enqued.
		/// <c>false</c> if the queue is closing and nothing was enqued.
		/// </returns>
		/// <exception cref="ArgumentNullException">The item is <c>null</c>.</exception>
		public bool Enqueue(object item)
		{
			if(item == null)
				throw new ArgumentNullException("item");
            lock(writingSync)
            {
				lock(sync)
				{
					// The buffer never grows; with 16 slots a full queue blocks the writer until a
					// reader takes an item or the queue closes.
					if(open && length >= items.Length)
						Monitor.Wait(sync);
					if(open)
					{
						items[extent] = item;
						Move(ref extent);
						length++;
						Monitor.Pulse(sync);
						return true;
					}
				}
            }
            return false;
        }

        public bool CanEnqueue
        {
            get
            {
                lock(sync)
                    return open;
            }
        }

		public void Close()
		{
			lock(sync)
			{
				// Closing wakes one waiter; an item enqueued after this point is refused and
				// Enqueue returns false.
				open = false;
				Monitor.Pulse(sync);
			}
		}
	}
}
