/*
 * Holds localized exception messages as static strings, each read from PimResources by Load. The
 * static constructor calls Load, so the fields are filled before their first use, and Load can be
 * called again to re-read all of them.
 */
using System;

namespace SyriFen.PIM.BaseClasses
{
	internal sealed class ExceptionStrings
	{
		/// <summary>
		/// Only the static members are used.
		/// </summary>
		private ExceptionStrings()
		{}

		static ExceptionStrings()
		{
			Load();
		}

		public static void Load()
		{
			BadID = PimResources.GetString("ArgumentException.BadID");
			BadSourceName = PimResources.GetString("ArgumentException.BadSourceName");
			BadScheme = PimResources.GetString("ArgumentException.BadScheme");
			// The resource keys come in pairs: each InURL field takes the Specific text, and its
			// partner takes the General text.
			SourceNotAvailable = PimResources.GetString("SourceNotAvailableException.General");
			SourceNotAvailableInURL = PimResources.GetString("SourceNotAvailableException.Specific");
			SourceNotKnown = PimResources.GetString("SourceNotKnownException.General");
			SourceNotKnownInURL = PimResources.GetString("SourceNotKnownException.Specific");
			ObjectNotFound = PimResources.GetString("ObjectNotFoundException.General");
			ObjectNotFoundInURL = PimResources.GetString("ObjectNotFoundException.Specific");
			SourceBusy = PimResources.GetString("SourceBusyException.General");
			GeneralFailure = PimResources.GetString("PIMException.General");
			SpecificFailure = PimResources.GetString("PIMException.Specific");
		}

		public static string BadID;
		public static string BadSourceName;
		public static string BadScheme;
		public static string SourceNotAvailable;
		public static string SourceNotAvailableInURL;
		public static string SourceNotKnown;
		public static string SourceNotKnownInURL;
		public static string ObjectNotFound;
		public static string ObjectNotFoundInURL;
		public static string SourceBusy;
		public static string GeneralFailure;
		public static string SpecificFailure;
	}
}
