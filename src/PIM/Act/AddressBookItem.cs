/*
 * Represents one Act contact or company as an address book entry, built either from values
 * gathered by ActServiceProvider or from a cached XML node whose child element names match the
 * CACHE_ constants. Both constructors prefix the ID through PIMID.BuildID with "act" and compute
 * DisplayName last, after the name fields are set. Display strips the ID prefix again and asks Act
 * to show the record in its contacts window.
 */
using System.Collections;
using System.Xml;

namespace SyriFen.PIM.Act
{
	using BaseClasses;
	using Contacts;

	class AddressBookItem : BaseAddressBookItem
	{
		/// <summary>
		/// Element names recognised in a cached XML node; any other child element is ignored.
		/// </summary>
		private const string CACHE_COMPANY = "companyname";
		private const string CACHE_ID = "id";
		private const string CACHE_FIRST = "firstname";
		private const string CACHE_MIDDLE = "middlename";
		private const string CACHE_LAST = "lastname";
		private const string CACHE_EMAIL = "email";
		private const string CACHE_PHONE = "phone";
		private const string CACHE_FAX = "fax";
		private const string CACHE_CELL = "mobilephone";
		private const string CACHE_TOLLFREE = "tollfreephone";

		private readonly IFolder parent;

		public AddressBookItem(string fname, string mname, string lname,
			string company, string id, IPhone[] phones, IEmail[] emails,
			IPresenceContact[] messengers, IFolder folder)
		{
			// First and last names are forced non-null because GetDisplayName reads their Length;
			// middle name and company are stored as given.
			FirstName = fname ?? string.Empty;
			MiddleName = mname;
			LastName = lname ?? string.Empty;
			CompanyName = company;
			ID = PIMID.BuildID("act", id);
			PIMType = PIMType.Act;
			Emails = emails;
			Phones = phones;
			Messengers = messengers;
			parent = folder;

			DisplayName = GetDisplayName(this);
		}

		public AddressBookItem(XmlNode node)
		{
			IPhone busphone = null;
			IPhone busfax = null;
			IPhone cell = null;
			IPhone tollfree = null;
			PIMType = PIMType.Act;
	
			// Later elements overwrite earlier ones of the same name; an empty email element
			// yields an empty array, while an absent one leaves Emails unset.
			foreach(XmlNode child in node.ChildNodes)
			{
				string val = child.InnerText;
				switch(child.Name)
				{
					case CACHE_COMPANY :
						CompanyName = val;
						break;
					
					case CACHE_ID :
						ID = PIMID.BuildID("act", val);
						break;
					
					case CACHE_FIRST :
						FirstName = val;
						break;
					
					case CACHE_MIDDLE :
						MiddleName = val;
						break;
					
					case CACHE_LAST :
						LastName = val;
						break;
					
					case CACHE_EMAIL :
						if(val.Length > 0)
						{
							Emails = new IEmail[] { new Email(PimResources.GetString("email"), val) };
						}
						else
						{
							Emails = new IEmail[0];
						}
						break;
					
					case CACHE_PHONE :
						if(val.Length > 0)
						{
							busphone = new Phone(PimResources.GetString("businessphone"),val);
						}
						break;
					
					case CACHE_FAX :
						if(val.Length > 0)
						{
							busfax = new Phone(PimResources.GetString("businessfax"),val);
						}
						break;
					
					case CACHE_CELL :
						if(val.Length > 0)
						{
							cell = new Phone(PimResources.GetString("mobilephone"),val);
						}
						break;

					case CACHE_TOLLFREE :
						if(val.Length > 0)
						{
							tollfree = new Phone(PimResources.GetString("tollfreephone"),val);
						}
						break;
				}
			}
			// Phones are ordered business, mobile, fax, toll-free whatever their order in the XML,
			// and empty values are left out.
			ArrayList numbers = new ArrayList();
			if(busphone != null)
			{
				numbers.Add(busphone);
			}
			if(cell != null)
			{
				numbers.Add(cell);
			}
			if(busfax != null)
			{
				numbers.Add(busfax);
			}
			if(tollfree != null)
			{
				numbers.Add(tollfree);
			}
			Phones = numbers.ToArray(typeof(IPhone)) as IPhone[];
			DisplayName = GetDisplayName(this);
		}
		/// <summary>
		/// Falls back to the company name when both first and last names are empty; otherwise joins
		/// all three with single spaces, so an empty middle name leaves two spaces, e.g. Ann,
		/// empty, Lee gives "Ann  Lee".
		/// </summary>
		private static string GetDisplayName(IContact item)
		{
			if(item.FirstName.Length == 0 && item.LastName.Length == 0)
			{
				return item.CompanyName;
			}
			else
			{
				return item.FirstName + ' ' + item.MiddleName + ' ' + item.LastName;
			}
		}

		#region Implementation of IAddressBookItem

		public override bool CanDisplay
		{
			get
			{
				return true;
			}
		}

		public override bool Deleted
		{
			get 
			{
				return false;
			}
		}

		public override bool Display()
		{
			// Removes the first Tools.IDPrefixLength characters of the ID; an empty remainder
			// returns false without launching Act.
			string id = ID.Substring(Tools.IDPrefixLength);
			if(id != null && id.Length > 0)
			{
				Tools.LaunchAct();
				Tools.ShowItem((int)Constants.ActWindows.CONTACTS, id);
				return true;
			}
			return false;
		}

		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override IFolder Folder
		{
			get
			{
				return parent;
			}
		}
		#endregion
	}
}
