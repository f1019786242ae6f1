#region Using directives

using System;
using System.Collections;
using System.Globalization;
using System.Text;

#endregion

namespace SyriFen.Text
{
	/// <summary>
	/// Helpers for parsing contact names.
	/// </summary>
	public sealed class ContactParser
	{
		/// <summary>
		///		Constructs a ContactParser instance. Prevent instantiation of this class.
		/// </summary>
		private ContactParser()
		{
		}

		/// <summary>
		///		Parses a (Microsoft Outlook) FileAs/FullName into first, middle, and last name components.
		/// </summary>
		/// <remarks>
		///		An example company name is: Acme, Inc.
		///		An example person name is: Doe, Jr., John M.
		///		Returns an ArrayList with at least three elements: FirstName, MiddleName, and LastName. If
		///		there are multiple first and last names, they are all returned. If there are multiple middle
		///		names, they are all concatenated into the MiddleName string.
		/// </remarks>
		/// <exception cref="ArgumentNullException">Thrown when name is null.</exception>
		/// <returns>A list holding the first, middle and last name.</returns>
		public static IList ParseNameToFirstMiddleLast(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			StringBuilder firstName = new StringBuilder();
			StringBuilder middleName = new StringBuilder();
			StringBuilder lastName = new StringBuilder();

			// Clean up the name.
			name = name.Trim();

			// At most three pieces, so any further commas stay in the third piece and become
			// spaces below. "Doe, John, M." gives "Doe", " John", " M.".
			string[] nameTokens = name.Split(new Char[]{','}, 3);

			if (nameTokens.Length > 1)	// LastName, FirstName
			{
				lastName.Append(nameTokens[0].Trim());
				// Text after the first comma. Its first word becomes the first name and the rest
				// the middle name, so "Doe, John M." gives John / M. / Doe.
				string number = nameTokens[1].Trim();
				if (nameTokens.Length > 2)	// Multiple first names separated by commas.
				{
					number = number + " " + nameTokens[2].Replace(",", " ").Trim();
				}

				nameTokens	= number.Split(new Char[]{' '});
				firstName.Append(nameTokens[0]);
				for (int nIndex = 1; nIndex < nameTokens.Length; nIndex++)
				{
					// Repeated spaces leave empty tokens, which are skipped here.
					if (nameTokens[nIndex].Length > 0)
					{
						middleName.Append(nameTokens[nIndex]);
						if (nIndex != nameTokens.Length - 1)
						{
							middleName.Append(" ");
						}
					}
				}
			}
			else if (nameTokens.Length == 1)	// FirstName MiddleName LastName || LastName, || Company.
			{
				// Check for "LastName, ". Assume company name.
				if (name.IndexOf(",") == name.Length - 1)
				{
					lastName.Append(nameTokens[0].Trim());
				}
				else
				{
					nameTokens = name.Split(new Char[]{' '});
					if (nameTokens.Length == 1) // FirstName
					{
						firstName.Append(nameTokens[0].Trim());
					}
					else if (nameTokens.Length == 2) // Probably FirstName LastName.
					{
						firstName.Append(nameTokens[0].Trim());
						lastName.Append(nameTokens[1].Trim());
						
						// Except that it could have been 'le Queux' type name.
						String prefix = firstName.ToString();
						// A leading particle makes both words the last name, so "le Queux" gives
						// no first name and last name "le Queux". The match ignores case and uses
						// the invariant culture.
						if (String.Compare(prefix, "le", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(prefix, "la", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(prefix, "de", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(prefix, "von", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(prefix, "van", true, CultureInfo.InvariantCulture) == 0)
						{
							// Apparently so!
							lastName.Length = 0;
							lastName.Append((String)prefix);
							lastName.Append(" ");
							lastName.Append(nameTokens[1].Trim());
							firstName.Length = 0;
						}
					}
					else if (nameTokens.Length > 2) // FirstName MiddleName LastName
					{
						// The last name starts at the last word, or one or two words earlier when
						// those words are particles. "Maria de la Cruz" gives first "Maria", no
						// middle name and last "de la Cruz".
						int nLastWordIndex = nameTokens.Length - 1;
						string lastPrefix = nameTokens[nameTokens.Length - 2].Trim();
						string firstPrefix = nameTokens[nameTokens.Length - 3].Trim();
						if (String.Compare(lastPrefix, "de", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(lastPrefix, "le", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(lastPrefix, "la", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(lastPrefix, "van", true, CultureInfo.InvariantCulture) == 0 ||
							String.Compare(lastPrefix, "von", true, CultureInfo.InvariantCulture) == 0)
						{
							nLastWordIndex = nameTokens.Length - 2;
							if (String.Compare(firstPrefix, "de", true, CultureInfo.InvariantCulture) == 0 ||
								String.Compare(firstPrefix, "le", true, CultureInfo.InvariantCulture) == 0 ||
								String.Compare(firstPrefix, "la", true, CultureInfo.InvariantCulture) == 0 ||
								String.Compare(firstPrefix, "van", true, CultureInfo.InvariantCulture) == 0 ||
								String.Compare(firstPrefix, "von", true, CultureInfo.InvariantCulture) == 0)
							{
								nLastWordIndex = nameTokens.Length - 3;
							}
						}
						// For a name that is only particles plus a surname, such as "de la Cruz",
						// the last name starts at index 0 and no first name is set.
						if (nLastWordIndex > 0)
						{
							firstName.Append(nameTokens[0].Trim());
						}
						// This is the index of the last middle word. Words 1 to this one are
						// joined with single spaces, so "John Paul Smith" gives 1 and middle
						// "Paul".
						int nFirstMiddle = nLastWordIndex - 1;
						for (int nIndex = nLastWordIndex; nIndex < nameTokens.Length - 1; nIndex++)
						{
							lastName.Append(nameTokens[nIndex].Trim());
							lastName.Append(" ");
						}
						lastName.Append(nameTokens[nameTokens.Length - 1].Trim());
						for (int nIndex = 1; nIndex < nFirstMiddle; nIndex++)
						{
							middleName.Append(nameTokens[nIndex].Trim());
							middleName.Append(" ");
						}
						if (nFirstMiddle > 0)
						{
							middleName.Append(nameTokens[nFirstMiddle].Trim());
						}
					}
				}
			}

			// The list always has exactly three entries: first, middle, last. A missing part is an
			// empty string, and empty input gives three empty strings.
			IList ret = new ArrayList(3);
			ret.Add(firstName.ToString());
			ret.Add(middleName.ToString());
			ret.Add(lastName.ToString());
			return ret;
		}
	}
}
