/*
 * Defines the MAPI property tags for named Outlook contact and calendar fields. In each tag the
 * high 16 bits are the property ID, in the named-property range from 0x8000, and the low 16 bits
 * are the type. 0x001F is a Unicode string and 0x101F is a multi-valued Unicode string. The values
 * exceed int.MaxValue, so they need unchecked casts.
 */
namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for CustomTag.
	/// </summary>
	internal class CustomTag
	{
		public const int PR_EMAIL0_ADDRESS_TYPE		= unchecked ( (int) 0x8000001F );
		public const int PR_EMAIL0_DISPLAY_NAME		= unchecked ( (int) 0x8001001F);
		public const int PR_EMAIL0_INTERNAL_ADDRESS	= unchecked ( (int) 0x8002001F);
		public const int PR_EMAIL0_INTERNET_ADDRESS	= unchecked ( (int) 0x8003001F);

		public const int PR_EMAIL1_ADDRESS_TYPE		= unchecked ( (int) 0x8010001F);
		public const int PR_EMAIL1_DISPLAY_NAME		= unchecked ( (int) 0x8011001F);
		public const int PR_EMAIL1_INTERNAL_ADDRESS	= unchecked ( (int) 0x8012001F);
		public const int PR_EMAIL1_INTERNET_ADDRESS	= unchecked ( (int) 0x8013001F);

		public const int PR_EMAIL2_ADDRESS_TYPE		= unchecked ( (int) 0x8020001F);
		public const int PR_EMAIL2_DISPLAY_NAME		= unchecked ( (int) 0x8021001F);
		public const int PR_EMAIL2_INTERNAL_ADDRESS	= unchecked ( (int) 0x8022001F);
		public const int PR_EMAIL2_INTERNET_ADDRESS	= unchecked ( (int) 0x8023001F);

		public const int PR_LOCATION = unchecked ( (int) 0x8040001F);

		public const int PR_IM_ADDRESS = unchecked ( (int) 0x8041001F );

		public const int PR_ENTRY_EMAIL_ADDRESSES = unchecked ( (int) 0x8042101F);

		private CustomTag ()
		{
		}
	}
}
