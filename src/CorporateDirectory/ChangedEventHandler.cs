/*
 * Delegate signature for change notifications that carry a ChangedEventArgs payload.
 */
namespace SyriFen.CorporateDirectory
{
	public delegate void ChangedEventHandler(object sender, ChangedEventArgs args);
}
