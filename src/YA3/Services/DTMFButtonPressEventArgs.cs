/*
 * Carries the dialled digit string of a DTMF button press as read-only event data.
 */
using System;

namespace SyriFen.YA3.Services
{
	public class DTMFButtonPressEventArgs : EventArgs
	{
		string digit;
		public string Digit
		{
			get{return digit;}
		}
		public DTMFButtonPressEventArgs(string digit)
		{
			this.digit = digit;
		}
	}
}
