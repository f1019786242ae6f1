// Stand-in for the ACT! SDK: the descriptor of a field (column) of contacts or companies, read by its real name such as TBL_CONTACT.FIRSTNAME.
using Act.Framework.MutableEntities;

namespace Act.Framework
{
	public abstract class FieldDescriptor
	{
		protected FieldDescriptor(string realName)
		{
			RealName = realName;
		}

		public string RealName { get; private set; }

		public object GetValue(MutableEntity entity)
		{
			return entity.Fields[RealName];
		}
	}
}
