namespace SyriFen.Contacts
{
	/// <summary>
	/// Holds the outer most limits on what can be stored in the database
	/// </summary>
	public class Limits
	{
		/// <summary>
		/// Values are maximum character counts. Callers must trim or reject longer input before
		/// storing it, since nothing in this class enforces them.
		/// </summary>
		public const int Address = 255;
		public const int CompanyName = 255;
		public const int DisplayName = 255;
		public const int ContactName = 127;
		public const int GroupName = 127;
		public const int Email = 255;
		public const int Label = 127;
		public const int LoginName = 127;
		public const int PhoneNumber = 60;
		public const int AccountCode = 13;
		public const int ForeignKey = 255;
		public const int PictureURL = 255;
	}
}
