/*
 * EventArgs subclass holding one public message string, set by its constructor.
 */
using System;


namespace SyriFen.Collaboration
{
	public class ConferencesInitErrorEventArgs : EventArgs
	{
		public string message;
		public ConferencesInitErrorEventArgs(string message)
		{
			this.message = message;
		}
	}
}
