namespace SyriFen.PIM
{
    /// <summary>
    /// Specifies the category to which a given PIM application belongs.
    /// </summary>
    public enum ApplicationCategory
    {
        /// <summary>
        /// The category is unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The PIM application is a directory service.
        /// </summary>
        DirectoryService = 1,
        /// <summary>
        /// The PIM application is a personal information manager.
        /// </summary>
        PersonalInformationManager = 2
    }
}
