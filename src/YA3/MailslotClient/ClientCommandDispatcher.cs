using System;
using System.Threading;
using SyriFen.Library;

namespace SyriFen.YA3.MailslotClient {
	/// <summary>
	/// A simple class that has an infinite loop on a background thread
	/// that listens on a Mailslot.  Each time it recieves a command, it
	/// fires an event.  
	/// </summary>
	public class ClientCommandDispatcher {
		private readonly Thread thread;
		private readonly MailslotStreamServer mailslot;
		private bool stop;
		private string cmd;

		/// <param name="name">Name of the mailslot</param>
		public ClientCommandDispatcher(string name) {
			thread = new Thread(new ThreadStart(ProcessingLoop));
			thread.Name = "ClientCommandDispatcher.ProcessingLoop";
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);

			mailslot = new MailslotStreamServer(name);
			if (mailslot.IsMailslotCreated) {
				thread.Start();
			} else {
				stop = true;
			}
		}

		/// <summary>
		/// Runs until Wait returns false; the stop flag is passed by reference so Shutdown can end
		/// the wait from another thread.
		/// </summary>
		private void ProcessingLoop() {
			while (mailslot.Wait(ref stop)) {
				try {

					mailslot.Receive(out cmd);

					if (Perform != null) {
						Events.FireAsync(new EventHandler(this.Perform), this, new CommandEventArgs(cmd));
					}
				} catch (Exception e) {
					// Exceptions are swallowed here so one bad command does not end the listener
					// thread.
					HandleException(e);
				}
			}
		}

		protected virtual void HandleException(Exception ex) {
		}

		/// <summary>Shutdowns command dispatcher for event handling</summary>
		public void Shutdown() {
			// When the mailslot was never created the thread was never started, so stop is already
			// true and Join is skipped.
			if (stop == false) {
				stop = true;
				thread.Join();
			}
		}

		/// <summary>Gets command received</summary>
		public string Command { get { return cmd; } }

		/// <summary>event fires when a command is recieved; its args are a CommandEventArgs</summary>
		public event EventHandler Perform;

		/// <summary>Carries the command of one receive, which the next receive cannot overwrite</summary>
		public class CommandEventArgs : EventArgs {
			public readonly string Command;
			public CommandEventArgs(string command) { Command = command; }
		}
	}
}
