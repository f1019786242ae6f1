using System;
using SyriFen.Contacts;

namespace SyriFen.Search.PIMSearch
{
	/// <summary>
	/// A contact read from a PIM, known by the PIM's own ID for it; that ID is the document name
	/// in the PIM index and finds the contact again in its PIM.
	/// </summary>
	public class PIMContact : Contact
	{
		private readonly string pimID;

		public PIMContact(string pimID)
		{
			this.pimID = pimID;
		}

		public string PimID
		{
			get
			{
				return pimID;
			}
		}
	}
}
