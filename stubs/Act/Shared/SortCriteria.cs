// Stand-in for the ACT! SDK: Act.Shared.Collections.SortCriteria, one sort key: a field and a direction.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Act.Framework;
using Act.Framework.MutableEntities;

namespace Act.Shared.Collections
{
	public class SortCriteria
	{
		public SortCriteria(FieldDescriptor field, ListSortDirection direction)
		{
			Field = field;
			Direction = direction;
		}

		public FieldDescriptor Field { get; private set; }

		public ListSortDirection Direction { get; private set; }

		/// <summary>
		/// Compares records by each key in turn, as text without case.
		/// </summary>
		internal static Comparison<T> Comparison<T>(SortCriteria[] criteria) where T : MutableEntity
		{
			return delegate(T x, T y)
			{
				foreach (SortCriteria criterion in criteria)
				{
					int order = string.Compare(Convert.ToString(criterion.Field.GetValue(x)), Convert.ToString(criterion.Field.GetValue(y)), StringComparison.OrdinalIgnoreCase);
					if (order != 0)
						return criterion.Direction == ListSortDirection.Ascending ? order : -order;
				}
				return 0;
			};
		}
	}
}
