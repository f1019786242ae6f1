using System;

namespace SyriFen.BootStrapper
{
	/// <summary>
	/// Names a bootable that must be started before the one it marks.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=true, AllowMultiple=true)]
	public class PrerequisiteAttribute : Attribute
	{
		private readonly string prerequisite;

		/// <summary>
		/// Takes the full type name of the bootable, the name it is registered under.
		/// </summary>
		public PrerequisiteAttribute(string prerequisite)
		{
			this.prerequisite = prerequisite;
		}

		public PrerequisiteAttribute(Type prerequisite) : this(prerequisite.FullName)
		{
		}

		public string Prerequisite
		{
			get { return prerequisite; }
		}
	}
}
