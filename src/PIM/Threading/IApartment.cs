namespace SyriFen.PIM.Threading
{
	/// <summary>
	/// Encapsulates an apartment in a threading model.
	/// </summary>
	public interface IApartment
	{
		/// <summary>
		/// Runs handler inside the apartment; Close shuts the apartment down.
		/// </summary>
		void Invoke( SimpleHandler handler );
		void Close();
	}
}
