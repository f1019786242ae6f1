namespace SyriFen.Application
{
	using System;

	/// <summary>
	/// Represents an entry in the Feature Table
	/// </summary>
	public class FeatureTableEntry
	{
		public FeatureTableEntry(bool available, bool enabled)
		{
			// An entry that is enabled but not available is rejected.
			ExceptionHelper.ThrowArgumentExceptionIfConditionTrue(!available && enabled, "ArgumentException.CannotEnableUnavailableFeature");
			this.available = available;
			this.enabled = enabled;
		}

		public bool Available
		{
			get
			{
				return available;
			}
		}

		public bool Enabled
		{
			get
			{
				// Enabled is never true unless Available is true.
				return (Available && enabled);
			}
		}

		/// <summary>
		/// Private fields
		/// </summary>
		bool available;
		bool enabled;
	}
}
