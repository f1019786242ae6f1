using System;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Thrown when a non-existant scheme was refered to by an agent.
	/// </summary>
	public class ReferencingNonExistantSchemeException : ApplicationException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencingNonExistantSchemeException() : base( "Referencing a non-existant scheme in operation" )
		{
		}
	}
}
