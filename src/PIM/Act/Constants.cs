using System.Collections;

namespace SyriFen.PIM.Act
{
	class Constants
	{
		public const string SourceName = "act";

		/// <summary>
		/// Title of the ACT! plug-in's window, which takes requests (message id = ActWindows).
		/// </summary>
		public const string PluginChannelName = "7596EBDF-4C59-4e37-8387-6862A16D0B31";

		/// <summary>
		/// Title of this source's window, to which the plug-in sends contacts as XML.
		/// </summary>
		public const string SourceChannelName = "AA465D73-32A9-4af8-BF99-D4EE42F1E60A";

		/// <summary>
		/// The window the plug-in opens for an ID; the value is the message id sent to it.
		/// </summary>
		public enum ActWindows
		{
			CONTACTS = 0,
			ACTIVITIES = 1
		}

		/// <summary>
		/// Activity type ids; a scheduled to-do is a schedule item, the others calendar items.
		/// </summary>
		public enum ActTypes
		{
			SCHEDULED = 3
		}

		/// <summary>
		/// Phone fields read from a contact, by the label key of the number.
		/// </summary>
		public static readonly Hashtable ContactFieldTable;

		/// <summary>
		/// Phone fields read from a company, by the label key of the number.
		/// </summary>
		public static readonly Hashtable CompanyFieldTable;

		public static string FolderName;

		private Constants()
		{
		}

		static Constants()
		{
			ContactFieldTable = new Hashtable();
			ContactFieldTable["businessphone"] = "TBL_CONTACT.BUSINESS_PHONE";
			ContactFieldTable["mobilephone"] = "TBL_CONTACT.MOBILE_PHONE";
			ContactFieldTable["businessfax"] = "TBL_CONTACT.FAX_PHONE";

			CompanyFieldTable = new Hashtable();
			CompanyFieldTable["businessphone"] = "TBL_COMPANY.BUSINESS_PHONE";
			CompanyFieldTable["businessfax"] = "TBL_COMPANY.FAX_PHONE";
			CompanyFieldTable["tollfreephone"] = "TBL_COMPANY.TOLL-FREE_PHONE";

			Load();
		}

		// needs to be called when the locale changes
		public static void Load()
		{
			FolderName = "ACT!";
		}
	}
}
