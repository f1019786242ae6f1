// Stand-in for ADOX.Properties: provider properties of a column, by name.
using System.Collections;

namespace ADOX
{
	public class Properties
	{
		private readonly Hashtable properties = new Hashtable();

		public Property this[object item]
		{
			get
			{
				Property property = (Property)properties[item];
				if (property == null)
				{
					property = new Property();
					properties[item] = property;
				}
				return property;
			}
		}
	}
}
