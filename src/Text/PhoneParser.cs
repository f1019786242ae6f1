using System;
using System.Text.RegularExpressions;

namespace SyriFen.Text
{
	public class PhoneNumber
	{
		private string number;
		private string accoutCode;

		public PhoneNumber(string number, string accountCode)
		{
			this.number		= number;
			this.accoutCode	= accountCode;
		}

		public string Number
		{
			get
			{
				return number;
			}
		}

		public string AccountCode
		{
			get
			{
				return accoutCode;
			}
		}
	}

	/// <summary>
	/// Phone number parsing helpers.
	/// </summary>
	public sealed class PhoneParser
	{
		/// <summary>
		/// The pattern must match the whole string. Account code is '^' plus 2 to 12 digits, or 2
		/// to 11 digits ending in '#'.
		/// </summary>
		private static string phoneRegExp =
			"^" +
			"(\\[[0-9]+\\])?" +		// remote_caller_id
			"(\\(?\\+?[0-9]*\\)?)?" +	// international
			"[0-9_\\.\\- \\(\\)]*" +		// telephone number
			"(\\|[0-9]*)?" +			// tone_duration
			"((\\^([0-9]){2,11}(#){1})|(\\^([0-9]){2,12}))?" +		// account code
			"$";


		private static string facRegExp =
			"^[0-9\\*#]*$";

		private PhoneParser()
		{
		}

		public static bool IsValidPhone(string token)
		{
			token = StringTools.CompressBlanks(token);
			// The 1 to 30 length limit applies to the text after blanks are compressed.
			return token != null && token.Length > 0 && token.Length <= 30 &&
				Regex.IsMatch(token, phoneRegExp);
		}

		public static bool IsValidFac(string token)
		{
			token = StringTools.CompressBlanks(token);

			return token != null && token.Length > 0 && token.Length <= 30 &&
				Regex.IsMatch(token, facRegExp);
		}

		/// <summary>
		/// Return only the digits found in the given string. Any other character is removed.
		/// </summary>
		/// <param name="input">String to filter.</param>
		/// <returns>The digits of the input.</returns>
		public static string ExtractDigit(string input)
		{
			if (input == null)
			{
				return String.Empty;
			}

			return Regex.Replace(input, "[^0123456789]", String.Empty);
		}

		/// <summary>
		/// Return only number from user entered string.
		/// Strip out enterted %(),-/ and () for some digits sequences
		/// </summary>
		/// <param name="number">User-entered string</param>
		/// <returns>The cleaned number.</returns>
		public static string ExtractNumber(string number)
		{
			if (number == null)
			{
				return String.Empty;
			}

			number	= StringTools.CompressBlanks(number);

			// A number that starts with '+' is returned as is, apart from blank compression.
			if (number.Length > 0 && number.StartsWith("+"))
			{
				return number;
			}

			string ret	= Regex.Replace(number, "[^0123456789#()\\+\\^\\*]", String.Empty);

			// This can hold even when the input did not start with '+', once leading characters
			// are stripped. The first bracketed group is then set off by spaces, so "+1(2)3"
			// becomes "+1 (2) 3".
			if (ret.StartsWith("+"))
			{
				int nStart	= ret.IndexOf("(", 0, ret.Length);
				int nEnd	= ret.IndexOf(")", 0, ret.Length);

				if (nStart > 0 && nEnd > nStart)
				{
					ret	= StringTools.LeftString(ret, nStart) + " " +
						ret.Substring(nStart, nEnd - nStart + 1) + " " +
						StringTools.RightString(ret, ret.Length - nEnd - 1);
				}
			}
			else
			{
				// Filters the original text again, now also dropping brackets, so "(555) 123-4567"
				// becomes "5551234567".
				ret	= Regex.Replace(number, "[^0123456789#\\+\\^\\*]", String.Empty);
			}

			return ret;
		}

		/// <summary>
		/// Only allow digits ! and # in modem dialstrings.
		/// </summary>
		/// <param name="input">String to modify.</param>
		/// <returns>Filtered input.</returns>
		public static string ExtractModemDialString(string input)
		{
			if (input == null)
			{
				return String.Empty;
			}

			return Regex.Replace(input, @"[^0123456789#,!\*]", String.Empty);
		}

		public static PhoneNumber ParseNumber(string inputNumber)
		{
			PhoneNumber pn	= ParseNumberKeepPunct(inputNumber);
			return new PhoneNumber(ExtractNumber(pn.Number), ExtractNumber(pn.AccountCode));
		}

		public static PhoneNumber ParseNumberKeepPunct(string inputNumber)
		{
			inputNumber = StringTools.NotNull(inputNumber);

			string number;
			string accountCode;

			// After a leading '+', the text is split at every '^' and only the first two pieces
			// are used. That account code has no '^'.
			if (StringTools.CompressBlanks(inputNumber).StartsWith("+"))
			{
				string[] numbers = StringTools.CompressBlanks(inputNumber).Split(new Char[]{'^'});
				number = numbers[0];
				accountCode = numbers.Length > 1 ? (string)numbers[1] : String.Empty;
			}
			else
			{
				// Get the AccountCode piece of inputNumber.
				string[] numbers = inputNumber.Split(new Char[]{'^'}, 5);

				// Only exactly one '^' splits off an account code. With none or several, the whole
				// input is the number. "5551234^42" gives "5551234" and "^42".
				if (numbers.Length == 2)
				{
					number = (string)numbers[0];
					accountCode = (string)numbers[1];
				}
				else
				{
					number = inputNumber;
					accountCode = String.Empty;
				}

				if (accountCode.Length > 0)
				{
					accountCode = "^" + accountCode; // Add the delimiter back in.
				}
			}

			return new PhoneNumber(number, accountCode);
		}

		/// <summary>
		/// Convert a number to its canonical format. Currently only compresses blanks.
		/// </summary>
		/// <param name="number">The number to be canonicalized.</param>
		/// <returns>The number with blanks compressed.</returns>
		public static string NumberToCanonical(string number)
		{
			number = StringTools.CompressBlanks(number);

			if (number.Length > 0)
			{
				return number;
			}

			return number;
		}
	}
}
