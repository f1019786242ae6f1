// Stand-in for the ACT! SDK: Act.Framework.Companies.CompanyList, a list of companies.
using System.Collections.Generic;

namespace Act.Framework.Companies
{
	public class CompanyList : List<Company>
	{
		public CompanyList(IEnumerable<Company> companies) : base(companies)
		{
		}
	}
}
