/*
 * Holds the fixed log context, source name, fetch rate and display folder name for this Outlook
 * source.
 */
namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	internal class Constants
	{
		public const string LogContext = "SyriFen.PIM.OutlookEx";
		public const string SourceName = "outlook";
		public const int FetchRate = 100;

		public static readonly string FolderName;

		private Constants ()
		{
		}

		static Constants ()
		{
			FolderName = "Microsoft Outlook";
		}
	}
}
