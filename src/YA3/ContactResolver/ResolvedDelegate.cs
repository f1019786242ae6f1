namespace SyriFen.YA3.ContactResolver
{
	/// <summary>
	/// Called, asynchronously, when the contact search for a party's number has finished.
	/// </summary>
	public delegate void ResolvedDelegate(Result result);
}
