using System;

namespace SyriFen.Library
{
	/// <summary>
	/// Delivers an event to subscribers whose target it supports.
	/// </summary>
	public interface IEventHandler
	{
		bool CanInvoke(object target);

		void Invoke(Delegate d, object[] args);
	}
}
