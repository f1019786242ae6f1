/*
 * Declares an event that can cross processes, with a name, a timestamp and a data object that
 * handlers may fill.
 */
using System;

namespace SyriFen.DistributedEventService
{
	/// <summary>
	/// Represents a distributed event which can be serialized.
	/// </summary>
	public interface IDistributedEvent
	{
		/// <summary>
		/// Gets or sets the name of the event.
		/// </summary>
		string Name
		{
			set; get;
		}


		DateTime EventTime
		{
			set;get;
		}

		object Data
		{
			get;
			set;
		}
	}
}
