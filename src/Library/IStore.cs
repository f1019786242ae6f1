namespace SyriFen.Library
{
	/// <summary>
	/// Named values a program keeps between runs.
	/// </summary>
	public interface IStore
	{
		object this[string key] { get; set; }
	}
}
