namespace SyriFen.Framework
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A panel that can sit docked in an IDockingManager or float in its own OriginalOwnerForm.
	/// </summary>
	public interface IDockable
	{
		string Name { get; }

		/// <summary>
		/// The panel the docking manager places in its dock area.
		/// </summary>
		Panel Content { get; }

		Size MinimumSize { get; }

		Size MaximumSize { get; }

		int DockableHeight { get; }

		/// <summary>
		/// Whether the user wants the panel shown, docked or floating.
		/// </summary>
		bool Visible { get; set; }

		/// <summary>
		/// Whether the panel is (or asks to be) docked rather than floating.
		/// </summary>
		bool Docked { get; }

		/// <summary>
		/// The screen point the managers test against their drop zones while the panel is dragged.
		/// </summary>
		Point HotPoint { get; }

		/// <summary>
		/// The form the panel floats in when it is not docked.
		/// </summary>
		Form OriginalOwnerForm { get; set; }

		bool IsDockedIn( IDockingManager manager );

		void PrepareToDockIn( IDockingManager manager );

		void PrepareToUndock();

		void Add( IDockingManager manager );

		void Remove( IDockingManager manager );
	}
}
