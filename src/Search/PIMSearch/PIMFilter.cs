/*
 * Turns the contact fields set on the filter into one search string for a field search.
 * SearchString joins the name clauses with and, matches Email against four email fields and
 * PhoneNumber against nineteen phone fields, then joins the email/name group and the phone group
 * with and. The other ISearchFilter members return fixed values, apart from Ascending, and
 * SearchItem returns the filter itself.
 */
using System;


using SyriFen.Contacts;
using SyriFen.Search.Engine;

namespace SyriFen.Search.PIMSearch
{
	  using SyriFen.Search.Engine;
	  /// <summary>
	  /// Builds a contact query from the fields that are set. Null and empty fields are treated
	  /// alike and left out.
	  /// </summary>
	  public class PIMFilter : ISearchFilter
	  {
		    #region Constructors
		    public PIMFilter()
		    {
			      // Results are ascending until Ascending is set to false.
			      ascending = true;
		    }
		    #endregion

		    #region Inheritted and Implemented methods and parameters
		    public uint[] InclusionRules
		    {
			      get
			      {
				        // A new empty array is returned on each read, so no inclusion rules apply.
				        return new uint[0];
			      }
		    }
		    public object SearchItem
		    {
			      get
			      {
				        // The filter object itself is the search item, not a copy of its fields.
				        return this;
			      }
		    }
		    public string SearchString
		    {
			      get
			      {
				        string searchWords = string.Empty;
				        // The getters map null to "", so one comparison covers both unset and
				        // empty fields.
				        if (Email != String.Empty)
				        {
					          searchWords += "(";
					          // Email is matched against fields email0 to email3 and is inserted
					          // without quotes, unlike the name parts.
					          for (int mailIndex = 0; mailIndex < 4; mailIndex++)
					          {
						            if (mailIndex > 0)
						            {
							              searchWords += " or ";
						            }
						            searchWords += "(email" + mailIndex + " contains (" + Email + "))";
					          }
					          searchWords += ") and ";
				        }
				        // Example: FirstName "Ann" and LastName "Lee" build `(firstname contains
				        // ("Ann")) and(lastname contains ("Lee")) and`, and the cut below trims
				        // this to `(firstname contains ("Ann")) and(lastname contains ("Lee"))`.
				        if (FirstName != "")
				        {
					          searchWords += "(firstname contains (\"" + FirstName + "\")) and";
				        }
				        if (MiddleName != "")
				        {
					          searchWords += "(middlename contains (\"" + MiddleName + "\")) and";
				        }
				        if (LastName != "")
				        {
					          searchWords += "(lastname contains (\"" + LastName + "\")) and";
				        }
				        if (searchWords != "")
				        {
					          // Cuts the final 4 characters: "...)) and" becomes "...))", and an
					          // email-only ") and " becomes ") ".
					          searchWords = searchWords.Substring(0, searchWords.Length - 4);
				        }


				        string phoneWords = "";
				        // The getter already turns null into "", so this local is never null.
				        string phone = PhoneNumber;
				        if (phone != "")
				        {
					          // Each phone clause ends in a space, so phoneWords also ends in a
					          // space. With phone "555" the last clause is `or (phone18 contains
					          // (555)) `.
					          phoneWords = "(phone0 contains (" + phone + ")) ";
					          // Phone is matched against fields phone0 to phone18, joined with or.
					          for (int i = 1; i < 19; ++i)
					          {
						            phoneWords += "or (phone" + i + " contains (" + phone + ")) ";
					          }
				        }

				        // With both parts present, the phone alternatives are put in parentheses
				        // and joined with and. With no field set, the result is an empty string.
				        if (searchWords != "" && phoneWords != "")
				        {
					          // Example: FirstName "Ann" with phone "555" gives `(firstname
					          // contains ("Ann"))` followed by ` and ((phone0 contains (555)) or
					          // ... )`.
					          return searchWords + " and (" + phoneWords + ")";
				        }

				        if (searchWords == "")
				        {
					          // This covers both the phone-only case and the case where no field
					          // is set, since phoneWords is still "" then.
					          return phoneWords;
				        }
				        else
				        {
					          return searchWords;
				        }
			      }
		    }
		    private bool ascending;
		    public bool Ascending
		    {
			      get
			      {
				        return this.ascending;
			      }
			      set
			      {
				        ascending = value;
			      }
		    }
		    public bool AssociateResults
		    {
			      get
			      {
				        // Matches are never grouped across results.
				        return false;
			      }
		    }
		    public SearchType SearchType
		    {
			      get
			      {
				        // Every query from this filter is a field search.
				        return SearchType.Field;
			      }
		    }
		    #endregion

		    #region Special Accessors
		    private string email;
		    public string Email
		    {
			      get
			      {
				        // Returning "" instead of null lets SearchString test each field with one
				        // string comparison.
				        return (email == null) ? "" : email;
			      }
			      set
			      {
				        email = value;
			      }
		    }
		    private string firstName;
		    public string FirstName
		    {
			      get
			      {
				        return (firstName == null) ? "" : firstName;
			      }
			      set
			      {
				        firstName = value;
			      }
		    }
		    private string middleName;
		    public string MiddleName
		    {
			      get
			      {
				        return (middleName == null) ? "" : middleName;
			      }
			      set
			      {
				        middleName = value;
			      }
		    }
		    private string lastName;
		    public string LastName
		    {
			      get
			      {
				        return (lastName == null) ? "" : lastName;
			      }
			      set
			      {
				        lastName = value;
			      }
		    }
		    private string phoneNumber;
		    public string PhoneNumber
		    {
			      get
			      {
				        return (phoneNumber == null) ? "" : phoneNumber;
			      }
			      set
			      {
				        phoneNumber = value;
			      }
		    }
		    #endregion
	  }
}
