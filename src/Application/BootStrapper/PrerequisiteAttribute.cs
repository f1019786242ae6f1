/*
 * Names a service a bootable needs. A class may carry several, and BootManager boots those
 * services first.
 */
namespace SyriFen.Application.BootStrapper
{
	using System;

	/// <summary>
	/// Identifies the prerequisite for a particular bootable
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=true, AllowMultiple=true)]
	public sealed class PrerequisiteAttribute : Attribute
	{
		private string prerequisite;

		public PrerequisiteAttribute(string prerequisite)
		{
			// Must equal a registered service's full type name, or Boot throws a
			// BootManagerException.
			this.prerequisite = prerequisite;
		}

		public string Prerequisite
		{
			get
			{
				return prerequisite;
			}
		}
	}
}
