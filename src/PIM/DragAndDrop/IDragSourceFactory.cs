using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	/// <summary>
	/// Provides a method for creating a IDragSource implementation.
	/// </summary>
	public interface IDragSourceFactory
	{
		/// <summary>
		/// Creates a IDragSource implementation with the provided parameters.
		/// </summary>
		/// <param name="parameters">Data source specific initializing parameters.</param>
		/// <returns>A IDragSource implementation.</returns>
		IDragSource Create( IDictionary parameters );

		/// <summary>
		/// Gets the format acceptable for the drag source.
		/// </summary>
		string Signature
		{
			// The format this factory handles; it chooses which factory to use for a drag.
			get;
		}
	}
}
