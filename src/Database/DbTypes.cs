namespace SyriFen.Database
{
    /// <summary>
    /// Constants for different Database types
    /// </summary>
    public class DbTypes
    {
        /// <summary>
        /// MS Acess
        /// </summary>
        public const int  MSAccess = 0;
        /// <summary>
        /// MS SQL Server
        /// </summary>
        public const int  SQLServer = 1;
    }
}
