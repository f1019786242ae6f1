// Stand-in for the ACT! SDK: Act.Framework.Companies.CompanyFieldDescriptor, a company field.
namespace Act.Framework.Companies
{
	public class CompanyFieldDescriptor : FieldDescriptor
	{
		public CompanyFieldDescriptor(string realName) : base(realName)
		{
		}
	}
}
