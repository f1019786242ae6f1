namespace SyriFen.Application.BootStrapper
{
	using System;

	/// <summary>
	/// This attribute identifies that a bootable needs to be run
	/// within the thread that is running the UI. 
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=true, AllowMultiple=false)]
	public sealed class UIThreadMemberAttribute : Attribute
	{
		/// <summary>
		/// This has no effect unless the BootManager was given a UIThread; otherwise booting a
		/// marked type throws.
		/// </summary>
		public UIThreadMemberAttribute()
		{
		}
	}
}
