using System;

namespace SyriFen.BootStrapper
{
	/// <summary>
	/// should run under main UI thread when power up
	/// </summary>
	[AttributeUsage(AttributeTargets.Class,Inherited=true,AllowMultiple=false)]
	public class MainUIThreadMemberAttribute : Attribute
	{
		/// <summary>
		/// Constructor...
		/// </summary>
		public MainUIThreadMemberAttribute()
		{
		}
	}
}
