namespace SyriFen.PIM
{
    /// <summary>
    /// Indicates that an item has changed.
    /// </summary>
    public delegate void ItemChangedEventHandler(object sender, ItemChangedEventArgs e);
}
