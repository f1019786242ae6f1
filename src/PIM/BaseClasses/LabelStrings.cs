/*
 * Holds localized display labels for phone, fax, e-mail, instant-messenger and address-book fields
 * as static strings read from PimResources by resource key. The static constructor runs Load
 * before any field is first read. Load is public, so callers can re-read every label, and each
 * field keeps the value from the last Load.
 */
namespace SyriFen.PIM.BaseClasses
{
	internal sealed class LabelStrings
	{
		/// <summary>
		/// Only the static members are used.
		/// </summary>
		private LabelStrings()
		{}

		static LabelStrings()
		{
			Load();
		}

		public static void Load()
		{
			// Each key is mostly the field name in lower case, but AssistantPhone reads
			// "assistant". A field holds whatever PimResources.GetString returns for its key.
			BusinessPhone = PimResources.GetString("businessphone");
			AltBusinessPhone = PimResources.GetString("altbusinessphone");
			HomePhone = PimResources.GetString("homephone");
			AltHomePhone = PimResources.GetString("althomephone");
			AssistantPhone = PimResources.GetString("assistant");
			CallbackPhone = PimResources.GetString("callbackphone");
			CarPhone = PimResources.GetString("carphone");
			CompanyPhone = PimResources.GetString("companyphone");
			MobilePhone = PimResources.GetString("mobilephone");
			PrimaryPhone = PimResources.GetString("primaryphone");
			RadioPhone = PimResources.GetString("radiophone");
			OtherPhone = PimResources.GetString("otherphone");
			BusinessFax = PimResources.GetString("businessfax");
			HomeFax = PimResources.GetString("homefax");
			OtherFax = PimResources.GetString("otherfax");
			ISDN = PimResources.GetString("isdn");
			Pager = PimResources.GetString("pager");
			Telex = PimResources.GetString("telex");
			TTY = PimResources.GetString("tty");
			IPPhone = PimResources.GetString("ipphone");
			EMail = PimResources.GetString("email");
			AltEMail = PimResources.GetString("altemail");
			IMAddress = PimResources.GetString("imaddress");
			AddressBooks = PimResources.GetString("addressbooks");
		}

		// PHONE LABELS
		public static string BusinessPhone;
		public static string AltBusinessPhone;
		public static string HomePhone;
		public static string AltHomePhone;
		public static string AssistantPhone;
		public static string CallbackPhone;
		public static string CarPhone;
		public static string CompanyPhone;
		public static string MobilePhone;
		public static string PrimaryPhone;
		public static string RadioPhone;
		public static string OtherPhone;
		public static string BusinessFax;
		public static string HomeFax;
		public static string OtherFax;
		public static string ISDN;
		public static string Pager;
		public static string Telex;
		public static string TTY;
        public static string IPPhone;
        // EMAIL LABELS
        public static string EMail;
		public static string AltEMail;
		// INSTANT MESSENGER LABELS
		public static string IMAddress;
		// MISC
		public static string AddressBooks;
	}
}
