using System;

namespace SyriFen.Application
{
	/// <summary>
	/// Operation Type Enum
	/// </summary>
	public enum OperationType
	{
		/// <summary>Feature was added</summary>
		FeatureAdded   = 0,
		/// <summary>Feature was removed</summary>
		FeatureRemoved = 1,
		/// <summary>Feature was updated</summary>
		FeatureUpdated = 2
	}
	
}
