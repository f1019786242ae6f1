/*
 * Declares the callback signature for association events, taking a sender and
 * AssociationEventArgs.
 */
namespace SyriFen.Search.KMSearch
{
	public delegate void AssociationEventHandler(object sender, AssociationEventArgs args);
}
