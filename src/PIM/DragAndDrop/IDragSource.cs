using System.Windows.Forms;

namespace SyriFen.PIM.DragAndDrop
{
	/// <summary>
	/// Represents a native drag source.
	/// </summary>
	public interface IDragSource
	{
		/// <summary>
		/// Gets the name of the application associated with the source.
		/// </summary>
		string Application
		{
			// Name of the program the drag came from.
			get;
		}

		/// <summary>
		/// Gets the format acceptable for the source.
		/// </summary>
		string Signature
		{
			// Format string that is compared with the factory's Signature.
			get;
		}

		/// <summary>
		/// Gets or sets the <see cref="DragEventArgs"/> instance for this instance's event.
		/// </summary>
		DragEventArgs Event
		{
			// Set by the caller before HandleDragEnter or GetDataFormat are used.
			get;
			set;
		}

		/// <summary>
		/// Gets the required drop effect needed to fully support dropping the object into a target.
		/// </summary>
		DragDropEffects RequiredEffect
		{
			// The drop effect the target must allow to accept the whole object.
			get;
		}

		/// <summary>
		/// Handles supportability issues on drag over.
		/// </summary>
		void HandleDragEnter();

		/// <summary>
		/// Gets the format acceptable for the source.
		/// </summary>
		/// <returns>The data format allowed for source.</returns>
		IDragFormat GetDataFormat();
	}
}
