using System;

using SyriFen.Telephony;

namespace SyriFen.YA3.CommunicationWindow
{
	/// <summary>
	/// Adds a number to a call in one step: it dials the number as a consultation call and
	/// completes the conference once the number answers. Made for a transfer, it completes the
	/// transfer as soon as the number rings or answers. Completed is raised once, when the call is
	/// handed to the switch or the consultation fails.
	/// </summary>
	internal class ConferenceMaker
	{
		private readonly ICall call;
		private readonly string number;
		private readonly bool transfer;
		private bool finished;

		public event EventHandler Completed;

		public ConferenceMaker(ICall call, string number) : this(call, number, false)
		{
		}

		public ConferenceMaker(ICall call, string number, bool transfer)
		{
			this.call = call;
			this.number = number;
			this.transfer = transfer;
		}

		public void Start()
		{
			if (transfer)
				call.TransConfRingback += new StatusChangeEventHandler(OnReached);
			call.TransConfConnected += new StatusChangeEventHandler(OnReached);
			call.TransConfFailed += new StatusChangeEventHandler(OnEnded);
			call.TransConfDisconnected += new StatusChangeEventHandler(OnEnded);
			call.Disconnected += new StatusChangeEventHandler(OnEnded);

			if (!call.TransConfInit(number))
				Finish();
		}

		private void OnReached(object sender, StatusChangeEventArgs e)
		{
			if (!Finish())
				return;
			if (transfer)
				call.CompleteTransfer();
			else
				call.CompleteConference();
		}

		private void OnEnded(object sender, StatusChangeEventArgs e)
		{
			Finish();
		}

		/// <summary>
		/// Unhooks the call and raises Completed; returns false when that has already been done.
		/// </summary>
		private bool Finish()
		{
			lock (this)
			{
				if (finished)
					return false;
				finished = true;
			}

			call.TransConfRingback -= new StatusChangeEventHandler(OnReached);
			call.TransConfConnected -= new StatusChangeEventHandler(OnReached);
			call.TransConfFailed -= new StatusChangeEventHandler(OnEnded);
			call.TransConfDisconnected -= new StatusChangeEventHandler(OnEnded);
			call.Disconnected -= new StatusChangeEventHandler(OnEnded);

			if (Completed != null)
				Completed(this, EventArgs.Empty);
			return true;
		}
	}
}
