/*
 * Declares the handler signature that receives a sender and sync-settings change arguments.
 */
namespace SyriFen.YA3 {
	public delegate void YASyncSettingsChangedHandler(object sender, YASyncSettingsChangedEventArgs args);

}
