using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Provides group validation checks
	/// </summary>
	public class GroupValidator
	{
		/// <summary>
		/// Static helpers only; the private constructor prevents creating instances.
		/// </summary>
		private GroupValidator()
		{
		}

		/// <summary>
		/// A null group stands for the root group and passes; the root group has ID 0.
		/// </summary>
		public static void ValidateGroupID(IGroup group)
		{
			if( group == null )
				return;

			if( group.ID < 0 )
				throw new ArgumentException("The group's ID can not be less than 0", "group");
		}
	}
}
