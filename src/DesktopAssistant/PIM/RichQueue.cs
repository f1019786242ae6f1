/*
 * Implements a bounded blocking queue over a fixed ring buffer. The readers semaphore counts
 * filled slots and the writers semaphore counts free ones. Enqueue takes a free slot and signals a
 * reader; Dequeue takes a filled slot and frees one. After Close, items still queued can be
 * dequeued, then Dequeue returns null and Enqueue throws QueueDoneException.
 */
using System;
using System.Threading;

namespace SyriFen.DesktopAssistant.PIM {

	public class RichQueue {

		public class Semaphore {
			private object sync;
			private int count;
			private int waits;
			private bool disposed;

			public Semaphore(int count) {
				sync = new object();
				this.count = count;
			}

			public bool Add() {
				lock (sync) {
					if (disposed) {
						return false;
					}

					// Pulses only if, before the increment, count was below waits, meaning a
					// waiting thread has no unit yet.
					if (count++ < waits) {
						Monitor.Pulse(sync);
					}
					return true;
				}
			}

			public bool Wait() {
				lock (sync) {
					if (count <= waits) {
						if (disposed) {
							return false;
						}

						waits++;
						Monitor.Wait(sync);
						waits--;

						// A count at or below zero after waking means Close woke this thread with
						// nothing to take.
						if (count <= 0) {
							return false;
						}
					}

					count--;
					return true;
				}
			}

			public void Close() {
				lock (sync) {
					disposed = true;
					Monitor.PulseAll(sync);
				}
			}
		}

		private object sync;
		private Semaphore readers;
		private Semaphore writers;
		private object[] items;
		private int offset;
		private int extent;

		private void Advance(ref int index) {
			index = (index+1) % items.Length;
		}

		public RichQueue(int total) {
			sync = new object();
			readers = new Semaphore(0);
			writers = new Semaphore(total);
			items = new object[total];

			offset = 0;
			extent = 0;
		}

		public object Dequeue() {
			if (readers.Wait()) {
				lock (sync) {
					object item = items[offset];
					Advance(ref offset);
					writers.Add();

					return item;
				}
			} else {
				return null;
			}
		}

		public void Enqueue(object item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			writers.Wait();
			lock (sync) {
				// Add fails only after Close, so the item is not stored.
				if (readers.Add()) {
					items[extent] = item;
					Advance(ref extent);
				} else {
					throw new QueueDoneException();
				}
			}
		}

		public void Close() {
			readers.Close();
			writers.Close();
		}
	}
}
