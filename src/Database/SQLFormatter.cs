using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace SyriFen.Database
{
	/// <summary>
	/// Various methods to format SQL strings and conditions --
	/// it's useful to collect them together so that one week we
	/// can change the details of how to do it, instead of having
	/// to change the client, which may be distributed widely and hard to change.
	/// </summary>
	public class SQLFormatter
	{
		[CLSCompliant(true)]
		public static readonly int InvalidId = -1;

		private SQLFormatter()
		{
		}

		/// <summary>
		/// Marks '*', '?' and '\' as literal in the backslash syntax that ConvertRegexp reads;
		/// backslashes are doubled first so the escapes added after them are not escaped again.
		/// </summary>
		public static string EscapeSpecialCharacters(string source)
		{
			// Characters to escape: '*', '?' and '\'
			// http://www.developershome.com/sql/sqlSelectLike.asp
			source = source.Replace(@"\", @"\\");
			source = source.Replace("*", @"\*");
			source = source.Replace("?", @"\?");

			return source;
		}

		private const string AccessSpecialCharacters = @"[^.$()|*+?{%_";
		/// <summary>
		/// Example: "a*b?" becomes "a%b_", "\*" becomes "[*]", and "%" becomes "[%]", so characters
		/// special to LIKE match themselves.
		/// </summary>
		private static string ConvertRegexp(IEnumerable<Char> source)
		{
			// Converts regexp (with special characters '*', '?' and '\')
			// to SQL LIKE regexp (with special characters '%' and '_')
			// http://www.developershome.com/sql/sqlSelectLike.asp

			string result = string.Empty;
			bool backSlash = false;
			foreach (char c in source)
			{
				if (c == '\\')
				{
					// A doubled backslash gives one literal backslash and resets the escape state.
					if (backSlash)
						result += "\\";
					backSlash = !backSlash;
				}
				else
				{
					if (c == '*')
					{
						if (backSlash)
							result += "[*]";
						else result += '%';
					}
					else if (c == '?')
					{
						if (backSlash)
							result += "[?]";
						else result += '_';
					}
					else if (c == '\'')
					{	// Need to escape the '
						if (backSlash)
							result += "\\";
						result += @"''";
					}
					else if (AccessSpecialCharacters.IndexOf(c) >= 0)
					{
						// Check for any other special charecters
						if (backSlash)
							result += "\\";
						result += "[" + c + "]";
					}
					else
					{
						if (backSlash)
							result += "\\";
						result += c;
					}
					// An escape only covers the next character; a trailing lone backslash is
					// dropped.
					backSlash = false;
				}
			}

			return result;
            
		}

        /// <summary>
        /// Converts user input into a quoted SQL string literal, doubling any single quotes.
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
		public static string StringToSQLString( string inputString )
		{
			if (inputString == null)
			{
				throw new ArgumentNullException("inputString");
			}
			// Example: O'Brien becomes 'O''Brien'.
			return "'" + inputString.Replace("'", "''") +
				"'";
		}

		public static string RegexpToSQLString( string source )
		{
			// Converts the regexp to a quoted SQL LIKE pattern
			return "'" + ConvertRegexp(source) + "'";
		}

		public static string FormatDateCriteria( string fieldName, DateTime date )
		{
			return FormatDateCriteria(fieldName, date, new DateTime(0));
		}

		public static string FormatDateCriteria( string fieldName, DateTime lowerBound, DateTime upperBound )
		{
			if (fieldName == null)
			{
				throw new ArgumentNullException("fieldName");
			}

			string result;
			// DateTime(0) means no upper bound; an exact match then uses the same invariant
			// date form as the range.
			if (upperBound == new DateTime(0))
			{
				result = "(" + fieldName + "= #" + lowerBound.ToString("d", DateTimeFormatInfo.InvariantInfo) + "#)";
			}
			else
			{
// 1/11/2007 Changed from short date to "d" to avoid problems with british date format looking like US format

				result = "(" + fieldName + " BETWEEN #" + lowerBound.ToString("d", DateTimeFormatInfo.InvariantInfo) +
					"# AND #" + upperBound.ToString("d", DateTimeFormatInfo.InvariantInfo) + "#)";
			}
			return result;
		}

		/// <summary>
		/// maintaining compatibility with Access side
		/// Since this exists for compatibility, we can't change the behavior
		/// </summary>
		public static string FormatDateTimeCriteria( string fieldName, DateTime dateTime )
		{
			return FormatDateTimeCriteria(fieldName, dateTime, new DateTime(0));
		}

		public static string FormatDateTimeCriteria( string fieldName, DateTime lowerBound, DateTime upperBound )
		{
			if (fieldName == null)
			{
				throw new ArgumentNullException("fieldName");
			}

			string result;
			// Same no-upper-bound rule as the date form; the exact match uses the same invariant
			// date and time form as the range.
			if (upperBound == new DateTime(0))
			{
				result = "(" + fieldName + "= #" + lowerBound.ToString("G", DateTimeFormatInfo.InvariantInfo) + "#)";
			}
			else
			{
// 1/11/2007 Changed from short date to "G" specifically to avoid British format output

				result = "(" + fieldName + " BETWEEN #" + lowerBound.ToString("G", DateTimeFormatInfo.InvariantInfo) +
					"# AND #" + upperBound.ToString("G", DateTimeFormatInfo.InvariantInfo) + "#)";
			}
			return result;
		}

		public static string FormatTimeSpanCriteria( string fieldName, TimeSpan span )
		{
			return FormatTimeSpanCriteria(fieldName, span, TimeSpan.Zero);
		}

		public static string FormatTimeSpanCriteria( string fieldName, TimeSpan lowerBound, TimeSpan upperBound )
		{
			if (fieldName == null)
			{
				throw new ArgumentNullException("fieldName");
			}

			string result;
			// A zero upper bound means an exact match, so a range ending at zero seconds can't be
			// expressed.
			if (upperBound == TimeSpan.Zero)
			{
				result = "(" + fieldName + "= #" + lowerBound.TotalSeconds + "#)";
			}
			else
			{
				result = "(" + fieldName + " BETWEEN " + lowerBound.TotalSeconds +
					" AND " + upperBound.TotalSeconds + ")";
			}
			return result;
		}

		/// <summary>
		/// maintaining compatibility..
		/// Returns an empty string when the value is InvalidId.
		/// </summary>
		public static string FormatIntegerCriteria( string fieldName, int i )
		{
			return FormatIntegerCriteria(fieldName, i, InvalidId);
		}

		public static string FormatIntegerCriteria( string fieldName, int lowerBound, int upperBound )
		{
			if (fieldName == null)
			{
				throw new ArgumentNullException("fieldName");
			}

			// InvalidId as lower bound yields an empty criterion, which callers must leave out of
			// WriteCriteria so no empty AND term appears.
			if (lowerBound == InvalidId)
			{
				return string.Empty;
			}

			if (upperBound == InvalidId)
			{
				return "(" + fieldName + "=" + lowerBound + ")";
			}
			return "(" + fieldName + ">=" + lowerBound + " AND " + fieldName + "<=" + upperBound + ")";
		}

		public static string FormatBooleanCriteria( string fieldName, bool b )
		{
			if (fieldName == null)
			{
				throw new ArgumentNullException("fieldName");
			}

			return "(" + fieldName + "=" + ((b == true) ? "TRUE" : "FALSE") + ")";
		}

		public static string FormatStringCriteria( string fieldName, string fieldValue, bool regexp )
		{
			string result;

			if (regexp)
			{
				result = "(" + fieldName + " LIKE " + RegexpToSQLString(fieldValue) + ")";
			}
			else
			{
				result = "(" + fieldName + "=" + StringToSQLString(fieldValue) + ")";
			}

			return result;
		}

		/// <summary>
		/// When regexp = true, try to expand telephone into possible combinations
		/// For example, "123" should also search "1-23", "12-3", "1 23", "12 3"
		/// and so on with dashes, commas, and other separators
		/// The different possibilities accomodate the different ways telephone
		/// numbers are stored
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="fieldValue"></param>
		/// <param name="regexp"></param>
		/// <returns></returns>
		public static string FormatPhoneNumberCriteria( string fieldName, string fieldValue, bool regexp )
		{
			string result = "";
			if (regexp)
			{
				// Only add new criteria if the phone number has some digits (ignoring regexp symbols)
				// Note, there may be some issue with localization and Length property
				int len = fieldValue.Replace("*", "").Replace("?", "").Length;
				// Example: "5*55" counts 3 digits, so it expands; a single digit or more than 11
				// characters gets a plain LIKE.
				if (len >= 2 && len <= 11)
				{
					// max 11 characters accounting for separators and extra space/area code digits

					result = "((" + fieldName + " LIKE " +
						RegexpToSQLString(fieldValue) +
						") OR ";
					result += "(" + fieldName + " LIKE " +
						RegexpToSQLString(fieldValue + ",*") +
						")";
					// Choose every possible break point in the number
					for (int i = 1; i < fieldValue.Length; i++)
					{
						string front, back, rest;
						front = fieldValue.Substring(0, i);
						back = fieldValue.Substring(i);
						// A lone '*' on one side would turn into "%" next to the separator and
						// match almost anything.
						if (front == "*" || back == "*")
							continue;
						// Accommodate for chance of wildcard string in front, back
						rest = ConvertRegexp(front) + "[- .,]" + ConvertRegexp(back);
						// rest is already converted to LIKE syntax, so it is only quoted here;
						// RegexpToSQLString would convert it again.
						result += " OR (" + fieldName + " LIKE " + StringToSQLString(rest) + ")";
						result += " OR (" + fieldName + " LIKE " +
							StringToSQLString(rest + ",%") + ")";
					}
					result += ")";
				}
				else
					result = "(" + fieldName + " LIKE " +
						RegexpToSQLString(fieldValue) + ")";
			}
			else
			{
				result = "((" + fieldName + "=" + StringToSQLString(fieldValue) + ") OR ";
				result += "(" + fieldName + " LIKE " +
					RegexpToSQLString(EscapeSpecialCharacters(fieldValue) + ",*") +
					"))";
			}
			return result;
		}

		public static void WriteSortOrder( StringBuilder sql, string[] sortOrder, bool ascending )
		{
			if (sql == null)
			{
				throw new ArgumentNullException("sql");
			}
			if (sortOrder != null &&
				sortOrder.Length > 0)
			{
				// The same direction applies to every column; mixed directions are not supported.
				sql.Append(" ORDER BY " + sortOrder[0]);

				if (ascending == false)
				{
					sql.Append(" DESC");
				}

				for (int i = 1; i < sortOrder.Length; i++)
				{
					sql.Append(", " + sortOrder[i]);
					if (ascending == false)
					{
						sql.Append(" DESC");
					}
				}
			}
		}

		public static void WriteCriteria( StringBuilder sql, string[] criteria )
		{
			if (sql == null)
			{
				throw new ArgumentNullException("sql");
			}
			if (criteria != null &&
				criteria.Length > 0)
			{
				// Criteria are joined with AND unchanged, so each must be a complete,
				// parenthesized condition.
				sql.Append(" WHERE ");
				sql.Append(criteria[0]);

				for (int i = 1; i < criteria.Length; i++)
				{
					sql.Append(" AND ");
					sql.Append(criteria[i]);
				}
			}
		}
	}

}
