using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace SyriFen.PIM.Threading
{
	/// <summary>
	/// Implements a thread-safe OLE COM STA thread, used for COM-implementation.
	/// </summary>

	public sealed class ComThread : IMessageFilter
	{
		#region Private Members

		private const int WM_INVOKE = 0x0400 + 0x0000;
		private const int WM_QUIT = 0x0012;
		private const int WM_HELLO = 0x0400 + 0x0001;

		/// <summary>
		/// Per-thread, so CurrentThread answers only on the thread running ThreadMain.
		/// </summary>
		[ThreadStatic]
		private static ComThread currentThread;

		[DllImport("kernel32", EntryPoint = "GetCurrentThreadId")]
		private static extern uint GetCurrentThreadId();

		[DllImport("user32", EntryPoint = "PostThreadMessage")]
		private static extern bool PostThreadMessage(uint thread_id, uint msg,
			IntPtr wParam, IntPtr lParam);

		private uint thread_id;

		private readonly object sync = new object();

		private bool ready;
		private bool idle;
		private bool quit;
		private bool invoking;

		/// <summary>
		/// Adds an invoke handler to the queue and posts an message for dispatch.
		/// </summary>

		private void EnqueueInvoke(SimpleHandler handler)
		{
			lock (sync)
			{
				idle = false;
				invokeQueue.Enqueue(handler);
				// Only one WM_INVOKE is outstanding at a time; EndInvoke posts the next, so
				// handlers run one per message in queue order.
				if (!invoking)
				{
					invoking = true;
					PostThreadMessage(WM_INVOKE);
				}
			}
		}

		/// <summary>
		/// Returns the first invoke handler in the queue. It is expected that the
		/// queue is not empty, which is true since EnqueueInvoke was previously called.
		/// </summary>

		private SimpleHandler DequeueInvoke()
		{
			SimpleHandler handler;
			lock (sync)
			{
				handler = (SimpleHandler) invokeQueue.Dequeue();
			}
			return handler;
		}

		/// <summary>
		/// You must call this after each invoke; it will spawn one more invoke in
		/// the pending queue (if any), or clear up the invoking flag so that the next
		/// call to EnqueueInvoke will trigger a message.
		/// </summary>

		private void EndInvoke()
		{
			lock (sync)
			{
				if (invokeQueue.Count > 0)
					PostThreadMessage(WM_INVOKE);
				else
					invoking = false;
			}
		}


		/// <summary>
		/// Makes the thread stop.
		/// </summary>
		
		private void PerformQuit()
		{
			PostThreadMessage(WM_QUIT);
		}

		/// <summary>
		/// Signals to all those waiting that the thread is idle.
		/// </summary>

		private void SignalIdle()
		{
			lock (sync)
			{
				// Waiters are woken only on the busy-to-idle transition; EnqueueInvoke clears idle
				// again.
				if (!idle)
				{
					idle = true;
					Monitor.PulseAll(sync);
				}
			}
		}

		private void OnIdle(object sender, EventArgs e)
		{
			SignalIdle();
		}

		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			// We have to dispatch on the posted messages manually. This is the magic to do that.
			if (m.HWnd == (IntPtr) 0 && m.Msg == WM_INVOKE)
			{
				// EndInvoke runs even if a handler throws, otherwise invoking stays true and later
				// handlers never get a message.
				try
				{
					SimpleHandler handler = DequeueInvoke();
					handler();
				}
				finally
				{
					EndInvoke();
				}
				return true;
			}
			return false;
		}

		private readonly Queue invokeQueue = new Queue();

		private void ThreadMain()
		{
			currentThread = this;
			thread_id = GetCurrentThreadId();

			// "bootstrap" the thread queue
			PostThreadMessage(WM_HELLO);

			// use OLE in all cases
			System.Windows.Forms.Application.OleRequired();

			// the magic necessary for dispatching on the posted messages; it hooks
			// in and eavesdrops on the messages looking for our cute little deal
			System.Windows.Forms.Application.AddMessageFilter(this);
			System.Windows.Forms.Application.Idle += OnIdle;

			// signal the ready flag
			lock (sync)
			{
				ready = true;
				// we wake up after this *then* dispatch the message
				Monitor.PulseAll(sync);
			}

			// start main loop: this runs until we get a WM_QUIT message
			System.Windows.Forms.Application.Run();
			// Wakes any remaining Wait callers once the loop exits after WM_QUIT.
			SignalIdle();
		}

		/// <summary>
		/// Posts a message to the thread.
		/// </summary>
		
		private void PostThreadMessage(uint msg)
		{
			PostThreadMessage(thread_id, msg, IntPtr.Zero, IntPtr.Zero);
		}

		#endregion
		#region Public Members

		/// <summary>
		/// Thread constructor.
		/// </summary>
		
		public ComThread(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			Thread th = new Thread(new ThreadStart(ThreadMain));
			th.SetApartmentState(ApartmentState.STA);
			th.Name = name;
			th.Start();
		}

		/// <summary>
		/// Returns the ComThread object given the current thread.
		/// </summary>
		
		public static ComThread CurrentThread
		{
			get
			{
				// we don't want NRE's
				if (currentThread == null)
					throw new InvalidOperationException("This thread is not a "
						+ "COM thread.");
				return currentThread;
			}
		}

		/// <summary>
		/// This waits until the thread is idle. If the thread is in an idle
		/// state, this returns immediately.
		/// </summary>

		public void Wait()
		{
			lock (sync)
			{
				// Monitor.Wait releases the lock, letting ThreadMain take it to set ready and
				// pulse.
				if (!ready)
					Monitor.Wait(sync);			
				if (!idle)
					Monitor.Wait(sync);
			}
		}

		/// <summary>
		/// This waits for a thread to become idle. It is assumed that all
		/// invokes will occur before calling Wait(), or else the thread will be
		/// switching back into a busy state.
		/// </summary>

		public bool Wait(int timeout)
		{
			lock (sync)
			{
				if (!ready)
					Monitor.Wait(sync);
				// Returns false if the timeout lapses before the thread reports idle.
				return idle || Monitor.Wait(sync, timeout);
			}
		}

		/// <summary>
		/// Invokes a method on the capartment thread.
		/// </summary>

		public void Post(SimpleHandler handler)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");

			lock (sync)
			{
				if (!ready)
					Monitor.Wait(sync);
				// Refuses work once Quit has been requested; handlers queued earlier still run.
				if (quit)
					throw new InvalidOperationException("The thread is stopping.");
				EnqueueInvoke(handler);
			}
		}

		/// <summary>
		/// Shutsdown the COM thread.
		/// </summary>

		public void Quit()
		{
			lock (sync)
			{
				if (!ready)
					Monitor.Wait(sync);
				// Repeated calls queue the stop only once.
				if (!quit)
				{
					quit = true;
					EnqueueInvoke(new SimpleHandler(PerformQuit));
				}
			}
		}

		#endregion
	}
}
