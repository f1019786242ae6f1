// Stand-in for IWshRuntimeLibrary.WshShellClass (Windows Script Host, WScript.Shell).
namespace IWshRuntimeLibrary
{
	public class WshShellClass
	{
		/// <summary>
		/// Returns the shortcut at the given path, loaded from the file if it exists; Save writes it.
		/// </summary>
		public object CreateShortcut(string PathLink)
		{
			return new WshShortcut(PathLink);
		}
	}
}
