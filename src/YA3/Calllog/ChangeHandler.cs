namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// Handles a change of the call log.
	/// </summary>
	public delegate void ChangeHandler(object sender, ChangeEventArgs args);
}
