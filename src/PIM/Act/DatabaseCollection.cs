using System.Collections;

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// A type safe collection of ACT! databases
	/// </summary>
	public class DatabaseCollection : CollectionBase
	{
		public Database this[int index]
		{
			get { return (Database)List[index]; }
		}

		public int Add( Database database )
		{
			return List.Add( database );
		}

		public void Remove( Database database )
		{
			List.Remove( database );
		}
	}
}
