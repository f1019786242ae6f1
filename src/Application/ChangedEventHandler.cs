/*
 * Handler signature for feature table change notices, with sender and change details.
 */
namespace SyriFen.Application
{
	public delegate void ChangedEventHandler(
		object							sender,
		FeatureTableChangedEventArgs	e);
}
