/*
 * Nests a serializable record of auto-indexing settings; the service has only an empty
 * constructor.
 */
namespace SyriFen.YA.YA32UpgradeType
{
	using System;
	using System.Timers;
	using System.Xml.Serialization;

	internal class PIMIndexingService
	{
		[Serializable()]
		public class StoredIndexSettings
		{
			public bool AutoIndexEnabled = false; 
			/// <summary>
			/// Takes the local time at which each settings instance is constructed.
			/// </summary>
			public System.DateTime AutoIndexTime= DateTime.Now; 
			/// <summary>
			/// Defaults to the largest possible interval.
			/// </summary>
			public TimeSpan AutoIndexInterval = TimeSpan.MaxValue;
			public string ActiveIndex = "";
			public IIndexParameters[] IndexParameterArray;
		}

		public PIMIndexingService()
		{
		}
	}
}
