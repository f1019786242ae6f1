using System;
using System.Windows.Forms;

namespace SyriFen.PIM
{
	/// <summary>
	/// Represents a generic item.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This interface represents a PIM-independent data item.
	/// </para>
	/// </remarks>
	public interface IItem
	{
		/// <summary>
		/// Gets the unique ID of the item.
		/// </summary>
		/// <value>
		/// The unique ID of the item.
		/// </value>
		string ID
		{
			// The ID format depends on the PIM in use.
			get;
		}

		/// <summary>
		/// Gets whether the item is permanent.
		/// </summary>
		/// <value>
		/// <b>true</b> if the item is permanent, otherwise <b>false</b>.
		/// </value>
		bool Permanent
		{
			get;
		}

		/// <summary>
		/// Gets the name of the item.
		/// </summary>
		/// <value>
		/// The name of the item.
		/// </value>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets the type of the item.
		/// </summary>
		/// <value>
		/// The type of the item.
		/// </value>
		ItemType ItemType
		{
			// ItemType tells which derived interface the item can be cast to.
			get;
		}

		/// <summary>
		/// Gets the date of the item.
		/// </summary>
		/// <value>
		/// The date of the item.
		/// </value>
		DateTime Date
		{
			get;
		}

		/// <summary>
		/// Gets the folder containing the item.
		/// </summary>
		/// <value>
		/// The folder containing the item.
		/// </value>
		IFolder Folder
		{
			get;
		}

		/// <summary>
		/// Gets whether the item exists.
		/// </summary>
		/// <value>
		/// <b>true</b> if the item exists, otherwise <b>false</b>.
		/// </value>
		bool Exists
		{
			// Exists and Deleted are reported separately, so an item can show both states.
			get;
		}

		/// <summary>
		/// Gets whether the item has been deleted.
		/// </summary>
		/// <value>
		/// <b>true</b> if the item has been deleted, otherwise <b>false</b>.
		/// </value>
		bool Deleted
		{
			get;
		}

		/// <summary>
		/// Gets whether the item is displayable.
		/// </summary>
		/// <value>
		/// <b>true</b> if the item has is displayable, otherwise <b>false</b>.
		/// </value>
		bool CanDisplay
		{
			// Callers should check CanDisplay before calling Display.
			get;
		}

		/// <summary>Displays the item in a default graphical manner.</summary>
		/// <returns>True if the item has been displayed. </returns>
		/// <remarks>
		/// <para>
		/// This method displays the item in a default fashion for the PIM in use.
		/// </para>
		/// </remarks>
		bool Display();

		/// <summary>
		/// Raised when the item changes, with an ItemChangedEventArgs.
		/// </summary>
		event ItemChangedEventHandler Changed;
	}



}
