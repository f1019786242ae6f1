using System.Collections;
using System.Windows.Forms;

namespace SyriFen.PIM
{
	/// <summary>
	/// Represents a folder.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This interface represents a PIM-independent data folder.
	/// </para>
	/// </remarks>
	public interface IFolder
	{
		/// <summary>
		/// Gets the unique ID of the folder.
		/// </summary>
		/// <value>
		/// The unique ID of the folder.
		/// </value>
		string ID
		{
			// The ID format depends on the PIM in use.
			get;
		}

		/// <summary>
		/// Gets whether the folder exists.
		/// </summary>
		/// <value>
		/// <b>true</b> if the folder exists, otherwise <b>false</b>.
		/// </value>
		bool Exists
		{
			// Exists and Available are separate flags, so a folder can exist but not be available.
			get;
		}

		/// <summary>
		/// Gets whether the folder is available.
		/// </summary>
		/// <value>
		/// <b>true</b> if the folder is available, otherwise <b>false</b>.
		/// </value>
		bool Available
		{
			get;
		}

		/// <summary>
		/// Gets the name of the folder.
		/// </summary>
		/// <value>
		/// The name of the folder.
		/// </value>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets the parent folder.
		/// </summary>
		/// <value>
		/// The parent folder, or <b>null</b> if the object has no parent.
		/// </value>
		IFolder Parent
		{
			// Null marks a root folder.
			get;
		}

		/// <summary>
		/// Gets the type of the folder.
		/// </summary>
		/// <value>
		/// The type of the folder.
		/// </value>
		FolderType FolderType
		{
			get;
		}

		/// <summary>
		/// Gets the collection of subfolders.
		/// </summary>
		/// <value>
		/// The collection of subfolders.
		/// </value>
		ICollection Folders
		{
			get;
		}

		/// <summary>
		/// Gets the collection of all items in the folder.
		/// </summary>
		/// <value>
		/// The collection of all items in the folder.
		/// </value>
		ICollection Items
		{
			get;
		}

		/// <summary>
		/// Gets the scope of an item.
		/// </summary>
		/// <value>
		/// The scope.
		/// </value>
		FolderScope FolderScope
		{
			// The value is a FolderScope; Unknown is 3, not 0.
			get;
		}

		/// <summary>
		/// Finds the items in the folder matching a filter.
		/// </summary>
		/// <param name="filter">The filter the items must match.</param>
		/// <returns>The matching items.</returns>
		IEnumerable FindItems( ItemFilter filter );

		/// <summary>
		/// Gets an indication whether the folder is a leaf.
		/// </summary>
		/// <value>
		/// <c>true</c> if the folder is a leaf, <c>false</c> if it has subfolders.
		/// </value>
		bool Leaf
		{
			// False means the folder has subfolders.
			get;
		}

	}
}
