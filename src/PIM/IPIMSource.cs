using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyriFen.PIM
{
	/// <summary>
	/// Encapsulates a client access to personal information manager (PIM) data.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A <see cref="IPIMSource"/> implementation promotes application-independence by
	/// providing access to PIM data from many PIM providers in a uniform fashion.
	/// </para>
	/// <para>
	/// <see cref="IPIMSource"/> implementations are created by a
	/// <see cref="IPIMSourceFactory"/> implementation.
	/// </para>
	/// </remarks>
	[ComVisible(false)]
	public interface IPIMSource
	{
		/// <summary>
		/// Gets the name of the connection.
		/// </summary>
		/// <value>
		/// The name of the connection.
		/// </value>
		string Name
		{
			// Name is the unique connection name passed to IPIMSourceFactory.Create, while
			// DisplayName is for showing to users.
			get;
		}

		/// <summary>
		/// Gets the display name of the connection.
		/// </summary>
		/// <value>
		/// The display name of the connection.
		/// </value>
		string DisplayName
		{
			get;
		}

		/// <summary>
		/// Gets an object in the data source.
		/// </summary>
		/// <param name="id">The id of the object being retrieved.</param>
		/// <returns>
		/// <para>
		/// An object corresponding to the <paramref name="id"/> provided, or <b>null</b>
		/// if the object does not exist in the data source.
		/// </para>
		/// <para>
		/// The returned object type is specific to the PIM in use.
		/// </para>
		/// </returns>
		object GetObject( string id );

		/// <summary>
		/// Gets a well-known object in the data source.
		/// </summary>
		/// <param name="obj">
		/// The identifier of the well-known object being retrieved.
		/// </param>
		/// <returns>
		/// <para>
		/// An object corresponding to the well-known object requested.
		/// </para>
		/// <para>
		/// The returned object type is specific to the PIM in use.
		/// </para>
		/// </returns>
		object GetObject( WellKnownObject obj );

		/// <summary>
		/// Gets an object from an encapsulating PIM-independent OLE data object.
		/// </summary>
		/// <param name="obj">The PIM-independent object from which to retrieve the native PIM object.</param>
		/// <returns>
		/// <para>
		/// A PIM-dependent object corresponding to the native PIM object encapsulated
		/// within the PIM-independent OLE drag/drop object.
		/// </para>
		/// </returns>
		object GetObject( IDataObject obj );

		/// <summary>
		/// Determines whether an object exists in the data source.
		/// </summary>
		/// <param name="id">The id of the object being retrieved.</param>
		/// <returns>
		/// <para>
		/// <b>true</b> if the object exists, otherwise <b>false</b>.
		/// </para>
		/// </returns>
		bool HasObject( string id );

		/// <summary>
		/// Determines whether a well-known object exists in the data source.
		/// </summary>
		/// <param name="obj">The type of the object being retrieved.</param>
		/// <returns>
		/// <para>
		/// <b>true</b> if the well-known object exists, otherwise <b>false</b>.
		/// </para>
		/// </returns>
		bool HasObject( WellKnownObject obj );

		/// <summary>
		/// Determines whether an object could be obtained from a
		/// PIM-independent data object.
		/// </summary>
		/// <param name="obj">The PIM-independent object whose object is being retrieved.</param>
		/// <returns><b>true</b> if the object exists, otherwise <b>false</b>.</returns>
		bool HasObject( IDataObject obj );

		/// <summary>
		/// Opens a connection to the PIM.
		/// </summary>
		void Open();

		/// <summary>
		/// Closes a connection to the PIM.
		/// </summary>
		void Close();

		/// <summary>
		/// Gets a value indicating whether the connection is currently open.
		/// </summary>
		/// <value>
		/// <b>true</b> if the connection is open, otherwise <b>false</b>
		/// </value>
		bool IsOpen
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the connection is configured for use.
		/// </summary>
		/// <value>
		/// <b>true</b> if the connection is configured for use, otherwise <b>false</b>
		/// </value>
		bool IsConfigured
		{
			// A source can be configured without being open.
			get;
		}

		/// <summary>
		/// Gets or sets a value containing the configuration of the connection.
		/// </summary>
		/// <value>
		/// An object containing the configuration of the connection.
		/// </value>
		PIMConfig Configuration
		{
			// Setting Configuration changes what IsConfigured reports.
			get;
			set;
		}

		/// <summary>
		/// Gets an object encapsulating the PIM application to which the data source connects.
		/// </summary>
		/// <value>
		/// An <see cref="IPIMApplication"/>.
		/// </value>
		IPIMApplication Application
		{
			// The same application the factory exposes.
			get;
		}
	}
}
