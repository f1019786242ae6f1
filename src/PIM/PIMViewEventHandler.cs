namespace SyriFen.PIM
{
    /// <summary>
    /// Handles a PIM-independent event command.
    /// </summary>
    public delegate void PIMViewEventHandler(object sender, PIMViewEventArgs e);
}
