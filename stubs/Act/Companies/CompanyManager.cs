// Stand-in for the ACT! SDK: Act.Framework.Companies.CompanyManager, the companies of the logged-on database.
using Act.Shared.Collections;

namespace Act.Framework.Companies
{
	public class CompanyManager
	{
		private readonly ActFramework framework;

		internal CompanyManager(ActFramework framework)
		{
			this.framework = framework;
		}

		public CompanyList GetCompanies(SortCriteria[] sortCriteria)
		{
			CompanyList list;
			ActDatabase db = framework.Database;
			lock (db.Companies) list = new CompanyList(db.Companies);
			if (sortCriteria != null)
				list.Sort(SortCriteria.Comparison<Company>(sortCriteria));
			return list;
		}

		public CompanyFieldDescriptor GetCompanyFieldDescriptor(string name, bool isRealName)
		{
			return new CompanyFieldDescriptor(name);
		}
	}
}
