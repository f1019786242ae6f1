/*
 * Carries the association that an add or delete touched, plus the exception that made it fail,
 * which AssociationManager passes as null on success.
 */
namespace SyriFen.Search.KMSearch
{
	using System;

	using SyriFen.Application;

	public class AssociationEventArgs : EventArgs
	{
		private readonly Association association;
		private readonly Exception e;

		public AssociationEventArgs (Association _association, Exception e)
		{
			this.association = _association;
			this.e = e;
		}

		public Association Association
		{
			get
			{
				return association;
			}
		}

		public Exception Exception
		{
			get
			{
				return e;
			}
		}
	}
}
