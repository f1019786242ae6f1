namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// What happened to the call log entries named in a ChangeEventArgs.
	/// </summary>
	public enum Status
	{
		Add,
		Remove,
		Update
	}
}
