namespace SyriFen.PIM.Threading
{
	/// <summary>
	/// Encapsulates a threading model.
	/// </summary>
	public interface IApartmentModel
	{
		/// <summary>
		/// Creates a named apartment.
		/// </summary>
		IApartment Create( string name );
	}
}
