namespace SyriFen.PIM.Threading
{
	/// <summary>
	/// Represents the method to be invoked in the apartment.
	/// </summary>
	public delegate void SimpleHandler();
}
