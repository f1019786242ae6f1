/*
 * Wraps an Act company record as a BaseEntity. The constructor reads the company's name, business
 * phone, fax and toll-free phone once, through the framework's company field descriptors, and the
 * getters serve those cached strings. The name, mobile and email fields keep the base class's
 * empty defaults.
 */
using System;
using Act.Framework.Companies;
using Act.Framework;
using Act.Framework.Entities;

namespace EvnoLia
{
	internal class Company : BaseEntity
	{
		private ActFramework framework;
		private Act.Framework.Companies.Company actCompany;
		private string company;
		private string phone;
		private string fax;
		private string tollfree;		

		public Company(Act.Framework.Companies.Company c, ActFramework frmwk)
		{
			this.actCompany = c;
			this.framework = frmwk;			
			// Values are captured here, so a later edit to the record is only seen through a new
			// Company instance.
			this.company = GetValue(PConstants.COMPANY_NAME); 
			this.phone = GetValue(PConstants.COMPANY_PHONE); 
			this.fax = GetValue(PConstants.COMPANY_FAX); 
			this.tollfree = GetValue(PConstants.TOLLFREE_PHONE); 
		}

		public override object ActEntity
		{
			get { return this.actCompany; }
		}

		public override string CompanyName 
		{
			get { return this.company; }
		}

		public override string Phone
		{
			get { return this.phone; }
		}

		public override string Fax
		{
			get { return this.fax; }
		}

		public override string GetId()
		{
			return actCompany.ID.ToString();
		}

		public override string TollFree
		{
			get { return this.tollfree; }
		}

		/// <summary>
		/// Any failure yields an empty string instead of an exception. This includes an unknown
		/// field name, or a null value whose ToString call throws.
		/// </summary>
		private string GetValue(string lookfor)
		{
			try 
			{
				Act.Framework.Companies.CompanyFieldDescriptor descriptor = this.framework.Companies.GetCompanyFieldDescriptor(lookfor, true);
				object value = descriptor.GetValue(this.actCompany);
				return value.ToString();
			}
			catch
			{
				return string.Empty;
			}
		}
	}
}
