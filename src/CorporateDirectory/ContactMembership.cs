/*
 * Pairs a contact with the distinguished names of the groups it belongs to, and turns each name
 * into a root-first path of group labels. When it is built from a contact with no names, the
 * constructor substitutes a single "OU=Other Contacts," entry, so Parents has at least one path.
 * The pair is serialized under two keys. ToString prints the contact's last name, its first
 * messenger login and every path.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

using SyriFen.Contacts;

namespace SyriFen.CorporateDirectory
{
	/// <summary>
	/// Group membership of a contact.
	/// </summary>
	[Serializable]
	public class ContactMembership : IContactMembership, ISerializable
	{
		/// <summary>
		/// Kept as object and cast on read, so Contact yields null when the stored value does not
		/// implement IContact.
		/// </summary>
		private object m_contact;
		private string[] m_groupDN;

		public ContactMembership(SerializationInfo info, StreamingContext context)
		{
			m_contact = info.GetValue("m_contact", typeof(object));
			m_groupDN = (string[])info.GetValue("m_groupDN", typeof(string[]));
		}

		public ContactMembership(IContact c, string[] groupDistinguishedNames)
		{
			m_contact = c;
			m_groupDN = groupDistinguishedNames;

			if (m_groupDN == null)
			{
				m_groupDN = new string[] { "OU=Other Contacts," };
			}
			else if (m_groupDN.Length == 0)
			{
				m_groupDN = new string[] { "OU=Other Contacts," };
			}
		}

		public string[] GetGroupDNs()
		{
			return m_groupDN;
		}

		public string[][] Parents
		{
			get
			{
				// Produces one path per stored name, in the same order, and re-parses the names on
				// each call.
				string[][] parents = new string[m_groupDN.Length][];
				for (int i=0;i<m_groupDN.Length;i++)
				{
					string groupDN = m_groupDN[i];
					parents[i] = distinguishedName2groupPathArray(groupDN);
				}

				return parents;
			}
		}

		public IContact Contact
		{
			get
			{
				return m_contact as IContact;
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("m_contact", m_contact);
			info.AddValue("m_groupDN", m_groupDN);
		}

		/// <summary>
		/// Converts a distinguishedName (\"OU=ChildGroup,OU=RootGroup\") to the group path array {\"RootGroup\", \"ChildGroup\"}
		/// </summary>
		/// <param name="distinguishedName"></param>
		/// <returns></returns>
		private string[] distinguishedName2groupPathArray(string distinguishedName)
		{
			bool needsContinue = true;
			ArrayList groupLabels = new ArrayList();

			int searchStartIndex = 0;
			while(needsContinue)
			{
				int keywordIndex = distinguishedName.IndexOf("OU=",searchStartIndex);
				if (keywordIndex<0) 
					needsContinue = false;
				else
				{
					// For "OU=ChildGroup,OU=RootGroup", the first pass finds OU= at 0, starts at
					// 3, finds the comma at 13 and takes "ChildGroup". The second pass finds OU=
					// at 14, finds no comma and takes "RootGroup" to the end. Parts without OU=
					// are skipped.
					keywordIndex += 3; //the keyword is 3 chars, so move the startindex there, start after "OU="
					searchStartIndex = distinguishedName.IndexOf(',',keywordIndex);
					if (searchStartIndex>0)
					{
						groupLabels.Add(distinguishedName.Substring(keywordIndex,searchStartIndex-keywordIndex));
					}
					else
					{
						groupLabels.Add(distinguishedName.Substring(keywordIndex));
						needsContinue = false;
					}
				}
			}

            // A name with no OU= part still yields one path, labelled Other Contacts.
            if (groupLabels.Count == 0)
                groupLabels.Add("Other Contacts");

            // Names list the innermost group first, so reversing gives root-first order, e.g.
            // {RootGroup, ChildGroup}.
            groupLabels.Reverse(0, groupLabels.Count);
            return (string[])groupLabels.ToArray(typeof(string));
		}

		public override string ToString()
		{
			IContact contact = this.Contact;
			string[][] parents = this.Parents;

			StringBuilder sb = new StringBuilder();

			sb.Append("{");
			sb.Append("ContactLastName: {");
			sb.Append(contact != null ? contact.LastName : string.Empty);
			sb.Append("}");
			sb.Append(", {");
			sb.Append("Contact.Messengers[0].LoginName: {");
			sb.Append(contact != null && contact.Messengers != null && contact.Messengers.Length > 0 && contact.Messengers[0] != null && contact.Messengers[0].LoginName != null ? contact.Messengers[0].LoginName : string.Empty);
			sb.Append("}");
			sb.Append(", Parents: {");

			foreach (string[] groupHierarchy in parents)
			{
				sb.Append("{");

				for(int i=0; i<groupHierarchy.Length; i++)
				{
					if( i!= 0 )
					{
						sb.Append(", ");
					}
					sb.Append(groupHierarchy[i]);
				}

				sb.Append("}");
			}

			sb.Append("}");
			sb.Append("}");

			return sb.ToString();
		}
	}

}
