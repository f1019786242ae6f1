using System;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Thrown when an ReferencingReservedSchemeException occurs.
	/// </summary>
	public class ReferencingReservedSchemeException : ApplicationException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencingReservedSchemeException() : base( "Referencing a reserved scheme in operation" )
		{
		}
	}
}
