// Stand-in for the ACT! SDK: Act.Framework.Entities.Entity, a record with an ID.
using System;

namespace Act.Framework.Entities
{
	public abstract class Entity
	{
		protected Entity()
		{
			ID = Guid.NewGuid();
		}

		/// <summary>
		/// A record read back from a database file keeps its ID.
		/// </summary>
		protected Entity(Guid id)
		{
			ID = id;
		}

		public Guid ID { get; protected set; }
	}
}
