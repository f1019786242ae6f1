using SyriFen.YA3.Calllog;

namespace SyriFen.YA3.CallLogWindow
{
	/// <summary>
	/// Contains event arguments passed when the call log window
	/// is to be shown.
	/// </summary>
	public class ShowCallLogWindowEventArgs
	{
		/// <summary>
		/// Fixed at construction, so every handler of one event sees the same call type; there is
		/// no setter.
		/// </summary>
		private readonly CallType calltype;
    public ShowCallLogWindowEventArgs(CallType calltype)
    {
      this.calltype = calltype;
    }

    /// <summary>
    /// Gets the CallType enum flag for the extension to show
    /// the log window for.
    /// </summary>
    public CallType CallType {
      get {
        return this.calltype;
      }
    }
  }
}
