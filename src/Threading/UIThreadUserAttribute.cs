using System;

namespace SyriFen.Threading
{
	/// <summary>
	/// attribute to specify to event receiver (an object that is IUIThreadUser) which 
	/// events it is interested in receiving on this object's UI thread.  
	/// 
	/// Event handlers that should only receive their events on a UI object should not
	/// decorate their event receivers with this attribute - instead they should
	/// hook up their events to the UI object directly.  This sort of implies that in 
	/// the situation where you are trying to only receive events on the UI that
	/// your UI thread does not operate a lot, otherwise you could just as well hook up
	/// to the the event directly and avoid having to decorate the methods.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class UIThreadUserAttribute : Attribute
	{
		public UIThreadUserAttribute()
		{
		}
	}
}
