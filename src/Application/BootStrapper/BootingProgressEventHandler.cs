namespace SyriFen.Application.BootStrapper
{
	/// <summary>
	/// Represents the method that will handle the booting progress event.
	/// </summary>
	public delegate void BootingProgressEventHandler(object sender, BootingProgressEventArgs e);
}
