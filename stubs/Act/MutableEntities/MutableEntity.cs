// Stand-in for the ACT! SDK: Act.Framework.MutableEntities.MutableEntity, a record whose fields can change; setting a field raises FieldChanged.
using System;
using System.Collections.Generic;
using Act.Framework.Entities;

namespace Act.Framework.MutableEntities
{
	public abstract class MutableEntity : Entity
	{
		private readonly FieldCollection fields = new FieldCollection();

		protected MutableEntity()
		{
		}

		protected MutableEntity(Guid id) : base(id)
		{
		}

		public FieldCollection Fields
		{
			get { return fields; }
		}

		public class FieldCollection
		{
			public delegate void FieldChangedHandler(string fieldName);

			private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

			public event FieldChangedHandler FieldChanged;

			public object this[string realName]
			{
				get
				{
					lock (values)
					{
						object value;
						return values.TryGetValue(realName, out value) ? value : null;
					}
				}
				set
				{
					lock (values) values[realName] = value;
					FieldChangedHandler handler = FieldChanged;
					if (handler != null)
						handler(realName);
				}
			}
		}
	}
}
