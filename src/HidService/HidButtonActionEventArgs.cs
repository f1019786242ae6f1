namespace SyriFen.HidService
{
	/// <summary>
	/// Provides event arguments for the <see cref="HidController.ActionRequested"/> event.
	/// </summary>
	public class HidButtonActionEventArgs
	{
		/// <summary>
		/// The action bound to the button.
		/// </summary>
		public HidButtonAction action;

		/// <summary>
		/// Information about the button.
		/// </summary>
		public IHidButtonControl button;
	    
		/// <summary>
		/// Creates an instance of this object and initializes it.
		/// </summary>
		/// <param name="action">The button action.</param>
		/// <param name="button">Information about the button.</param>
		public HidButtonActionEventArgs(HidButtonAction action, IHidButtonControl button)
		{
			// When no mapping matches a press, action is Undefined and button is a control with an
			// empty name built from the raw usage page and ID.
			this.action = action;
			this.button = button;
		}
	}
}
