// Stand-in for System.Data.OleDb.OleDbParameterCollection: the parameters of a command, in order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Stubs.OleDb
{
	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private readonly List<OleDbParameter> items = new List<OleDbParameter>();

		internal List<OleDbParameter> Items
		{
			get { return items; }
		}

		public OleDbParameter Add(OleDbParameter parameter)
		{
			items.Add(parameter);
			return parameter;
		}

		public OleDbParameter Add(string name, OleDbType type)
		{
			return Add(new OleDbParameter(name, type));
		}

		public OleDbParameter AddWithValue(string name, object value)
		{
			return Add(new OleDbParameter(name, value));
		}

		public new OleDbParameter this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public new OleDbParameter this[string name]
		{
			get { return items[IndexOf(name)]; }
			set { items[IndexOf(name)] = value; }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override object SyncRoot
		{
			get { return ((ICollection)items).SyncRoot; }
		}

		public override int Add(object value)
		{
			items.Add((OleDbParameter)value);
			return items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}

		public override void Clear()
		{
			items.Clear();
		}

		public override bool Contains(object value)
		{
			return items.Contains(value as OleDbParameter);
		}

		public override bool Contains(string value)
		{
			return IndexOf(value) >= 0;
		}

		public override void CopyTo(Array array, int index)
		{
			((ICollection)items).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return items.IndexOf(value as OleDbParameter);
		}

		public override int IndexOf(string parameterName)
		{
			return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value)
		{
			items.Insert(index, (OleDbParameter)value);
		}

		public override void Remove(object value)
		{
			items.Remove(value as OleDbParameter);
		}

		public override void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public override void RemoveAt(string parameterName)
		{
			items.RemoveAt(IndexOf(parameterName));
		}

		protected override DbParameter GetParameter(int index)
		{
			return items[index];
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			return items[IndexOf(parameterName)];
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			items[index] = (OleDbParameter)value;
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			items[IndexOf(parameterName)] = (OleDbParameter)value;
		}
	}
}
