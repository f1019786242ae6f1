namespace MAPISharp.Internals
{
    /// <summary>
    /// IAddrBook: IMAPIProp (slots 3 to 13) followed by OpenEntry (14), CompareEntryIDs (15),
    /// Advise (16), Unadvise (17), ..., Details (22), ..., GetPAB (25), SetPAB (26) and
    /// GetDefaultDir (27).
    /// </summary>
    internal unsafe struct IAddrBook
    {
        public void** lpVtbl;
    }
}
