/*
 * Builds SQL text for contact, group and messenger queries; each method returns a string and none
 * of them runs a query. SelectContacts wraps the ID query from SelectContactsIds in an IN clause
 * and left-joins every detail table. SelectContactsIds and CountContacts add extra tables to FROM
 * according to the filter, and they rely on FormatWhere to add the matching join conditions and
 * the filter criteria. Literal values come from SQLFormatter helpers, while account IDs and enum
 * values are concatenated as integers. The favorites queries union the three detail tables that
 * carry a Favorite flag.
 */
using SyriFen.Database;
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Contains SQL provider-independant SQL formating methods.
	/// </summary>
    internal class ContactsSQL
    {
        /// <summary>
        /// Returns one row per combination of a contact's detail rows, so a contact with two
        /// phones, three emails and no messengers or groups yields six rows.
        /// </summary>
        internal static string SelectContacts(IContactFilter f)
        {
            StringBuilder sql = new StringBuilder(512);
            
            sql.Append("SELECT CONTACTS.*, PHONES.*, EMAILS.*, MESSENGERS.*, CONTACT_PARENTS.*, GROUPS.* ");
            // Five parentheses open here and each LEFT JOIN closes one, so the joins nest
            // pairwise; GROUPS is reached only through CONTACT_PARENTS.
            sql.Append("FROM (((((CONTACTS ");
            sql.Append("LEFT JOIN PHONES ON CONTACTS.ContactId = PHONES.ContactId) ");
            sql.Append("LEFT JOIN MESSENGERS ON CONTACTS.ContactId = MESSENGERS.ContactId) ");
            sql.Append("LEFT JOIN EMAILS ON CONTACTS.ContactId = EMAILS.ContactId) ");
            sql.Append("LEFT JOIN CONTACT_PARENTS ON CONTACTS.ContactId = CONTACT_PARENTS.ContactId) ");
            sql.Append("LEFT JOIN GROUPS ON CONTACT_PARENTS.ParentGroupId = GROUPS.GroupId) ");

            // Because the filter is applied to contact IDs first, every detail row of a matching
            // contact is returned, not only the phone or email that matched the filter.
            sql.Append("WHERE CONTACTS.ContactId IN ( ");
            sql.Append(SelectContactsIds(f));
            sql.Append(")");
            
			ArrayList lst = new ArrayList();

			// Precedence rules become CONTACTS column names taken from the SortingPrecedence enum
			// names, with repeats dropped, so rules A, B, A give CONTACTS.A, CONTACTS.B.
			if( f.PrecedenceRules.Length > 0 )
			{
                for (int i = 0; i < f.PrecedenceRules.Length; i++)
                {
                    string column = "CONTACTS." + Enum.GetName(typeof(SortingPrecedence), f.PrecedenceRules[i]);
                    if (!lst.Contains(column))
                    {
                        lst.Add(column);
                    }
                }
			}
            // ContactId is always appended as the last sort key, so rows of one contact stay
            // together when the earlier keys tie.
            lst.Add("CONTACTS.ContactId");
            
            SQLFormatter.WriteSortOrder(sql, (string[])lst.ToArray(typeof(string)), f.Ascending);
            return sql.ToString();
        }

        /// <summary>
        /// Produces the distinct IDs of contacts that match the filter and also serves as the
        /// subquery of SelectContacts. Tables are added to FROM as comma joins only when
        /// FormatWhere will add the conditions that link them to CONTACTS.
        /// </summary>
        internal static string SelectContactsIds(IContactFilter f)
        {
            StringBuilder sql = new StringBuilder(512);
            sql.Append("SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS");

            // When filtering by group ID, only CONTACT_PARENTS is needed; when filtering by group
            // name, GROUPS is also needed so that GROUPS.Name can be compared.
            if (f.Group.ID >= 0)
            {
                sql.Append(", CONTACT_PARENTS");
            }
            else if (f.Group.Name != "")
            {
                sql.Append(", CONTACT_PARENTS, GROUPS");
            }
            // Only whether the filter holds any phone, email or messenger matters here;
            // FormatWhere compares the first entry of each.
            if (f.Contact.Phones.Length > 0)
            {
                sql.Append(", PHONES");
            }
            if (f.Contact.Emails.Length > 0)
            {
                sql.Append(", EMAILS");
            }
            if (f.Contact.Messengers.Length > 0)
            {
                sql.Append(", MESSENGERS");
            }
            FormatWhere(sql, f);
            return sql.ToString();
        }

        /// <summary>
        /// Counts CONTACTS rows with the given ContactId, with no account or other condition
        /// applied.
        /// </summary>
        internal static string CountContacts(int contactId)
        {
            StringBuilder sql = new StringBuilder(140);
            sql.Append("SELECT COUNT(*) FROM CONTACTS WHERE ");
            sql.Append(SQLFormatter.FormatIntegerCriteria("ContactId", contactId));
            
            return sql.ToString();            
        }

        /// <summary>
        /// Uses the same FROM tables and WHERE criteria as SelectContactsIds but counts joined rows
        /// with COUNT(*), not distinct IDs. When a phone, email or messenger is filtered, a contact
        /// with several matching detail rows adds one to the count for each such row.
        /// </summary>
        internal static string CountContacts(IContactFilter f)
		{
            StringBuilder sql = new StringBuilder(512);
			
			sql.Append("SELECT COUNT(*) FROM CONTACTS");

			// The ID is checked first here, as in FormatWhere, so the tables listed in FROM match
			// the join conditions it adds.
			if( f.Group.ID >= 0 )
			{
				sql.Append(", CONTACT_PARENTS");
			}
			else if( f.Group.Name != string.Empty )
			{
				sql.Append(", CONTACT_PARENTS, GROUPS");
			}

            if (f.Contact.Phones.Length > 0)
            {
                sql.Append(", PHONES");
            }
            if (f.Contact.Emails.Length > 0)
            {
                sql.Append(", EMAILS");
            }
            if (f.Contact.Messengers.Length > 0)
            {
                sql.Append(", MESSENGERS");
            }
            FormatWhere(sql, f);
            return sql.ToString();
		}

		internal static string SelectFavoritesContacts(int accountId)
		{
            // Contacts with account 0 match every account, so accountId 5 gives
            // ((CONTACTS.AccountId=0) OR (CONTACTS.AccountId=5)); the final Replace splices this
            // clause into each branch.
            string accountClause = "((CONTACTS.AccountId=0) OR (CONTACTS.AccountId=" + accountId.ToString() + "))";

            StringBuilder sql = new StringBuilder(5120);
			// UNION merges the three branches and drops repeated IDs, so a contact with both a
			// favorite phone and a favorite email appears once.
			sql.Append("SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS, PHONES ");
			sql.Append("WHERE (CONTACTS.ContactId=PHONES.ContactId) AND (PHONES.Favorite<>0) AND <accountClause> ");
			sql.Append("UNION  ");
			sql.Append("SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS, EMAILS  ");
			sql.Append("WHERE (CONTACTS.ContactId=EMAILS.ContactId) AND (EMAILS.Favorite<>0) AND <accountClause> ");
			sql.Append("UNION ");
			sql.Append("SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS, MESSENGERS ");
			sql.Append("WHERE (CONTACTS.ContactId=MESSENGERS.ContactId) AND (MESSENGERS.Favorite<>0) AND <accountClause> ");

            return sql.ToString().Replace("<accountClause>", accountClause);
		}

		internal static string CountFavoritesContacts(int accountId)
		{
            // Counts over the same three-way union wrapped as a derived table, so each contact ID
            // counts once; in this query a row is a favorite when Favorite equals -1.
            string accountClause = "((CONTACTS.AccountId=0) OR (CONTACTS.AccountId=" + accountId.ToString() + "))";

			StringBuilder sql = new StringBuilder(140);
            
			sql.Append("SELECT COUNT(*) FROM (");
			sql.Append("SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS, PHONES WHERE ");
			sql.Append("(CONTACTS.ContactId=PHONES.ContactId) AND (PHONES.Favorite=-1) AND <accountClause> UNION ");
			sql.Append("SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS, EMAILS WHERE ");
			sql.Append("(CONTACTS.ContactId=EMAILS.ContactId) AND (EMAILS.Favorite=-1) AND <accountClause> UNION ");
			sql.Append("SELECT DISTINCT CONTACTS.ContactId FROM CONTACTS, MESSENGERS WHERE ");
			sql.Append("(CONTACTS.ContactId=MESSENGERS.ContactId) AND (MESSENGERS.Favorite=-1) AND <accountClause> )");

            return sql.ToString().Replace("<accountClause>", accountClause);
		}

		/// <summary>
		/// Collects one criterion string per active filter field and hands them all to
		/// SQLFormatter.WriteCriteria. A field is active when it differs from its unset value: a
		/// contact ID above 0, an AccountId of 0 or more, a non-empty string, or an enum other than
		/// Unspecified.
		/// </summary>
		private static void FormatWhere( StringBuilder sql, IContactFilter f )
		{
			ArrayList crits = new ArrayList();

            // A contact ID of 0 or below is treated as unset.
            if(f.Contact.ID > 0)
			{
				crits.Add(SQLFormatter.FormatIntegerCriteria("CONTACTS.ContactId", f.Contact.ID));
			}

            // Uses the same account rule as the favorites queries, so contacts with account 0
            // match any account filter.
            if (f.Contact.AccountId >= 0)
            {
                crits.Add("((CONTACTS.AccountId=0) OR (CONTACTS.AccountId=" + f.Contact.AccountId.ToString() + "))");
            }

            if (f.Contact.ForeignKey != null && f.Contact.ForeignKey != string.Empty)
            {
                crits.Add(SQLFormatter.FormatStringCriteria("CONTACTS.ForeignKey", f.Contact.ForeignKey, false));
            }

            if (f.Contact.PIMType != PIMType.Unspecified)
            {
                crits.Add(SQLFormatter.FormatIntegerCriteria("CONTACTS.PIMType", (int)f.Contact.PIMType));
            }

            if (f.Contact.ContactType != ContactType.Unspecified)
            {
                crits.Add(SQLFormatter.FormatIntegerCriteria("CONTACTS.ContactType", (int)f.Contact.ContactType));
            }

			if(f.Contact.FirstName != string.Empty)
			{
				crits.Add(SQLFormatter.FormatStringCriteria("CONTACTS.FirstName", f.Contact.FirstName, true));
			}

			if(f.Contact.MiddleName != string.Empty)
			{
				crits.Add(SQLFormatter.FormatStringCriteria("CONTACTS.MiddleName", f.Contact.MiddleName, true));
			}

			if(f.Contact.LastName != string.Empty)
			{
				crits.Add(SQLFormatter.FormatStringCriteria("CONTACTS.LastName", f.Contact.LastName, true));
			}

			if(f.Contact.CompanyName != string.Empty)
			{
				crits.Add(SQLFormatter.FormatStringCriteria("CONTACTS.CompanyName", f.Contact.CompanyName, true));
			}

			if(f.Contact.Address != string.Empty)
			{
				crits.Add(SQLFormatter.FormatStringCriteria("CONTACTS.Address", f.Contact.Address, true));
			}

			// The group ID is used when it is 0 or more; the group name is used only when the ID
			// is negative.
			if(f.Group.ID >= 0 )
			{
				crits.Add(SQLFormatter.FormatIntegerCriteria("CONTACT_PARENTS.ParentGroupId", f.Group.ID));
			}
			else if(f.Group.Name != string.Empty)
			{
				crits.Add(SQLFormatter.FormatStringCriteria("GROUPS.Name", f.Group.Name, false));
			}

            // Only the first phone, email or messenger in the filter is matched. Each adds the
            // join condition for its table, which the callers list in FROM under the same Length
            // test.
            if (f.Contact.Phones.Length > 0)
            {
                crits.Add("(CONTACTS.ContactId=PHONES.ContactId)");
                crits.Add(SQLFormatter.FormatPhoneNumberCriteria("PHONES.PhoneNumber", f.Contact.Phones[0].Number, true));
            }

            if (f.Contact.Emails.Length > 0)
            {
                crits.Add("(CONTACTS.ContactId=EMAILS.ContactId)");
                crits.Add(SQLFormatter.FormatStringCriteria("EMAILS.Email", f.Contact.Emails[0].Email, true));
            }

            if (f.Contact.Messengers.Length > 0)
            {
                crits.Add("(CONTACTS.ContactId=MESSENGERS.ContactId)");
                crits.Add(SQLFormatter.FormatStringCriteria("MESSENGERS.LoginName", f.Contact.Messengers[0].LoginName, true));
            }

            // These join conditions pair with the tables that SelectContactsIds and CountContacts
            // add under the same group test.
            if (f.Group.ID >= 0)
            {
                crits.Add("(CONTACTS.ContactId=CONTACT_PARENTS.ContactId)");
            }
            else if (f.Group.Name != string.Empty)
            {
                crits.Add("(CONTACTS.ContactId=CONTACT_PARENTS.ContactId)");
                crits.Add("(CONTACT_PARENTS.ParentGroupId=GROUPS.GroupId)");
            }

            SQLFormatter.WriteCriteria(sql, (string[])crits.ToArray(typeof(string)));
        }

		/// <summary>
		/// A negative parentGroupId selects every group instead of the children of one group; the
		/// results are ordered by group name.
		/// </summary>
		internal static string SelectChildrenGroups(int parentGroupId)
		{
            StringBuilder sql = new StringBuilder(512);
			
			if(parentGroupId >= 0)
			{
				sql.Append("SELECT DISTINCT GROUPS.* FROM GROUPS WHERE");
				sql.Append(SQLFormatter.FormatIntegerCriteria("GROUPS.ParentGroupId", parentGroupId));
			}
			else
			{
				sql.Append("SELECT DISTINCT GROUPS.* FROM GROUPS");
			}

			SQLFormatter.WriteSortOrder(sql, new string[]{ "GROUPS.Name"}, true);

			return sql.ToString();
		}

		/// <summary>
		/// Works like SelectChildrenGroups but matches GroupId, so a negative groupId returns all
		/// groups.
		/// </summary>
		internal static string SelectGroup(int groupId)
		{
            StringBuilder sql = new StringBuilder(512);

			if(groupId >= 0)
			{
				sql.Append("SELECT DISTINCT GROUPS.* FROM GROUPS WHERE");
				sql.Append(SQLFormatter.FormatIntegerCriteria("GROUPS.GroupId", groupId));
			}
			else
			{
				sql.Append("SELECT DISTINCT GROUPS.* FROM GROUPS");
			}

			SQLFormatter.WriteSortOrder(sql, new string[]{ "GROUPS.Name"}, true);

			return sql.ToString();
		}

		internal static string SelectMessenger( string loginName )
		{
			return "SELECT * FROM MESSENGERS WHERE " + SQLFormatter.FormatStringCriteria( "LOGINNAME", loginName, false );
		}
		/// <summary>
		/// The enum's integer value is written straight into the SQL, so a member with value 2
		/// gives TYPE = 2.
		/// </summary>
		internal static string SelectMessengersOfType(PresenceProvider type)
		{
			return "SELECT * FROM MESSENGERS WHERE TYPE = " + ((int)type).ToString();
		}
    }
}
