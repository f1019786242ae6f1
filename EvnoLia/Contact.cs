/*
 * Wraps an Act contact record as a BaseEntity. The id, first name and last name are taken straight
 * from the record; middle name, company, business phone, fax, business email and mobile are read
 * through contact field descriptors. All are cached at construction and feed ToXML and the
 * field-by-field change comparisons. Toll-free always reads empty for contacts.
 */
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework;

namespace EvnoLia
{
	internal class Contact : BaseEntity
	{
		private Act.Framework.Contacts.Contact contact;
		private ActFramework framework;
		private string id;
		private string fname;
		private string mname;
		private string lname;
		private string email;
		private string company;
		private string phone;
		private string fax;
		private string mobile;		

		public Act.Framework.Contacts.Contact ActContact 
		{
			get { return contact; }
		}

		public Contact(Act.Framework.Contacts.Contact contact, ActFramework frmwk)
		{
			this.contact = contact;
			this.framework = frmwk;			
			this.id =this.contact.ID.ToString(); 
			this.fname = this.contact.FirstName;
			this.lname = this.contact.LastName;				
			this.mname = GetValue(PConstants.MIDDLE_NAME); 			
			this.company = GetValue(PConstants.COMPANYNAME); 
			this.phone = GetValue(PConstants.BUSINESS_PHONE); 
			this.fax = GetValue(PConstants.FAX_PHONE); 
			this.email = GetValue(PConstants.BUSINESS_EMAIL); 
			this.mobile = GetValue(PConstants.MOBILE_PHONE); 
		}

		public override object ActEntity
		{
			get { return this.ActContact; }
		}

		/// <summary>
		/// The parameterless constructor leaves every field null. Escape turns null fields into
		/// empty strings, and string.Format renders a null id as empty.
		/// </summary>
		public Contact()
		{}

		public override string FirstName 
		{
			get { return this.fname; }
		}

		public override string MiddleName 
		{
			get { return this.mname; }
		}

		public override string LastName 
		{
			get { return this.lname; }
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

		public override string Mobile
		{
			get { return this.mobile; }
		}

		public override string Email 
		{
			get { return this.email; }
		}

		public override string GetId()
		{
			return id;
		}

		public override string TollFree
		{
			get { return string.Empty; }
		}


		/// <summary>
		/// Looks the field up by its table-qualified name, for example TBL_CONTACT.MOBILE_PHONE. A
		/// failed lookup or a null value falls back to an empty string.
		/// </summary>
		private string GetValue(string lookfor)
		{
			try 
			{			
				ContactFieldDescriptor descriptor = this.framework.Contacts.GetContactFieldDescriptor(lookfor, true);
				return descriptor.GetValue(this.contact).ToString();
			}
			catch
			{
				return string.Empty;
			}
		}
	}
}
