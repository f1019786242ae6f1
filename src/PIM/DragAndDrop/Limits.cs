/*
 * Holds process-wide maximum lengths for contact names, labels and phone numbers, defaulting to
 * 127, 127 and 60. The static setters change these values for every caller and accept any value.
 */
namespace SyriFen.PIM.DragAndDrop
{
	public sealed class Limits
	{
		private Limits()
		{
		}

		private static int contactName = 127;
		private static int label = 127;
		private static int phoneNumber = 60;
		public static int ContactName
		{
			get
			{
				return contactName;
			}
			set
			{
				contactName = value;
			}
		}

		public static int PhoneNumber
		{
			get
			{
				return phoneNumber;
			}
			set
			{
				phoneNumber = value;
			}
		}

		public static int Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}
	}
}
