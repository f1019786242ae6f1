/*
 * Set contract over ICollection: add, remove, clear, membership test and keyed lookup.
 */
using System.Collections;

namespace SyriFen.PIM
{
	internal interface ISet : ICollection, IEnumerable
	{
		void Add( object element );
		void Remove( object element );
		void Clear();
		bool Has( object element );
		object this[ object key ] { get; }
	}
}
