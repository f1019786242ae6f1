/*
 * Stands in for an entity with no cached copy: every field and the id read as empty, and ActEntity
 * is null. Comparing a new record against it therefore reports a change only when the new value is
 * not empty.
 */
namespace EvnoLia
{
	internal class NullEntity : BaseEntity
	{
		public override string CompanyName
		{
			get	{ return string.Empty; }
		}

		public override object ActEntity
		{
			get	{ return null; }
		}

		public override string Email
		{
			get	{ return string.Empty; }
		}

		public override string Fax
		{
			get	{ return string.Empty; }
		}

		public override string FirstName
		{
			get	{ return string.Empty; }
		}

		public override string LastName
		{
			get	{ return string.Empty; }
		}

		public override string Mobile
		{
			get	{ return string.Empty; }
		}

		public override string Phone
		{
			get	{ return string.Empty; }
		}

		public override string GetId()
		{
			return string.Empty;
		}

		public override string TollFree
		{
			get	{ return string.Empty; }
		}

	}
}
