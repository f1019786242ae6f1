using System;

namespace SyriFen.Application
{
	/// <summary>
	/// Carries the offline state the application has just entered.
	/// </summary>
	public class OfflineStateChangedEventArgs : EventArgs
	{
		private readonly bool offline;

		public OfflineStateChangedEventArgs(bool offline)
		{
			this.offline = offline;
		}

		public bool Offline
		{
			get
			{
				return this.offline;
			}
		}
	}
}
