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

		public Guid ID { get; protected set; }
	}
}
