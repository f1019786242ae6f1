namespace SyriFen.PIM.WAB
{
    class Constants
    {
        public const string SourceName = "wab";
        public const string LogContext = "WAB";
        public const int FetchRate = 100;

        // IP phone numbers have a pre-defined label, but no
        // pre-defined tag
        public const int PR_IP_PHONE = unchecked((int) 0x800A001F);

        public static string FolderName;
        private Constants ()
        {
        }

        static Constants ()
        {
            Load ();
        }

        // needs to be called when the locale changes
        public static void Load ()
        {
            // Resets only the static field; folders already built keep their old name.
            FolderName = PimResources.GetString ("wab_displayname");
        }
    }
}
