using System;
using System.Collections;
using SyriFen.Text;

using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Microsoft.Win32;

namespace SyriFen.Text
{
	/// <summary>
	/// Text management methods.
	/// </summary>
	public sealed class StringTools
	{
		private StringTools() {}

		/// <summary>
		/// Compress spaces, remove trailing empty spaces.
		/// </summary>
		/// <param name="input">The input string.</param>
		public static string CompressBlanks(string input)
		{
			if(input == null)
			{
				return string.Empty;
			}
			// Only runs of the ASCII space are merged, so tabs and other whitespace inside the
			// text stay as they are; for example " a   b " becomes "a b".
			return Regex.Replace(input.Trim(), "[ ]+", " ");
		}

		/// <summary>
		/// The byte string is extracted back into a Unicode-Utf7 string.
		/// </summary>
		/// <param name="input">
		/// A CLR Unicode string encoding 8-bit characters using code points
		/// 0x0000-0x00FF.
		/// </param>
		/// <returns>A Unicode string.</returns>
		public static string FromUtf7AsciiByteString(string input)
		{
			if(input == null || input.Length == 0)
			{
				return string.Empty;
			}

			// Each char is narrowed to its low byte, so any code point above 0xFF in the input
			// loses its high byte before decoding.
			UTF7Encoding utf7Encoder = new UTF7Encoding();
			Byte[] utf7Bytes = new Byte[input.Length];

			for(int i = 0; i < input.Length; i++)
			{
				utf7Bytes[i] = (byte)input[i];
			}

			return utf7Encoder.GetString(utf7Bytes);
		}

		/// <summary>
		/// Trailing path delimiter.
		/// </summary>
		/// <param name="path">Path.</param>
		public static string IncludeTrailingPathDelimiter(string path)
		{
			string pathDelimiter = new string(Path.DirectorySeparatorChar, 1);

			// The check runs on the trimmed text but returns the untrimmed path, so "C:\dir\ "
			// keeps its trailing blank while "C:\dir" becomes "C:\dir\".
			if(RightString(CompressBlanks(path), 1) == pathDelimiter)
			{
				return path;
			}
			else
			{
				return CompressBlanks(NotNull(path)) + pathDelimiter;
			}
		}

		/// <summary>
		/// Returns the left portion of the specified string.
		/// </summary>
		/// <param name="input">Input string.</param>
		/// <param name="length">Number of characters to return.</param>
		/// <returns>The left portion of the string.</returns>
		public static string LeftString( string input, int length )
		{
			string s = NotNull(input);

			// Clamping the length to the range 0 to the string length means a negative or
			// oversized length never throws; LeftString("abc", 5) returns "abc".
			return s.Substring( 0, Math.Max( 0, Math.Min( length, s.Length ) ) );
		}

		/// <summary>
		/// Converts a null string to an empty string.
		/// </summary>
		/// <param name="input">Input string.</param>
		/// <returns>Empty if input string is null, otherwise input.</returns>
		public static string NotNull( string input )
		{
			if( input == null )
			{
				return string.Empty;
			}
			return input;
		}

		/// <summary>
		/// Returns the right portion of the specified string.
		/// </summary>
		/// <param name="input">Input string.</param>
		/// <param name="length">Number of characters to return.</param>
		/// <returns>The right portion of the string.</returns>
		public static string RightString( string input, int length )
		{
			string s = NotNull(input);
			// A negative length is treated as zero, so RightString("abc", -2) returns "" and
			// RightString("abc", 5) returns "abc".
			length = Math.Max( 0, length );

			return s.Substring( Math.Max( 0, s.Length - length ), Math.Min( s.Length, length ) );
		}

		/// <summary>
		/// Returns a CSV string based on the specified string array.
		/// </summary>
		/// <param name="stringArray">The array containing the strings.</param>
		/// <returns>The comma delimited string</returns>
		public static string StringArrayToCommaDelimited(string[] stringArray)
		{
			if(stringArray == null)
			{
				return string.Empty;
			}

			StringBuilder stringBuilder = new StringBuilder();
			for(int i = 0; i < stringArray.Length; i++)
			{
				string item = NotNull(stringArray[i]);
				// Items are joined without quoting, so a comma inside an item would make the
				// output impossible to split back; the exception names the index of the item at
				// fault. Null items are written as empty fields.
				if(item.IndexOf(',') != -1)
				{
					throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ResourceHelper.GetString("ArgumentException.StringArrayContainsComma"), i));
				}

				if(i != 0)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append(item);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The input string is encoded into UTF-7 bytes. The bytes are then encoded
		/// into a CLR string using code points 0x00-0xFF. This is a way to store
		/// potentially double byte characters in single byte string and database systems,
		/// provided the underlying encoding doesn't perform any alterations.
		/// </summary>
		/// <param name="input">A CLR Unicode string.</param>
		/// <returns>
		/// The UTF-7 string encoded as a single byte string. The resulting
		/// string must always be compared to other strings encoded by
		/// this function only.
		/// </returns>
		public static string ToUtf7AsciiByteString(string input)
		{
			if(input == null || input.Length == 0)
			{
				return string.Empty;
			}

			UTF7Encoding utf7Encoder = new UTF7Encoding();
			Byte[] utf7Bytes = utf7Encoder.GetBytes(input);
			StringBuilder sb = new StringBuilder(utf7Bytes.Length);

			for(int i = 0; i < utf7Bytes.Length; i++)
			{
				// Every UTF-7 byte is below 0x80, so each byte maps to a single char and
				// FromUtf7AsciiByteString can reverse the result byte for byte.
				sb.Append((char)utf7Bytes[i]);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Trims the scheme of a URI.
		/// </summary>
		/// <param name="input">The URI.</param>
		/// <returns>The URI without the scheme.</returns>
		public static string TrimUriScheme(string input)
		{
			if(input == null)
			{
				throw new ArgumentNullException("input");
			}
			
			// Only the text up to the first colon is removed, so "sip:host:5060" becomes
			// "host:5060".
			int index = input.IndexOf(':');
			if(index == -1)
			{
				return input;
			}

			return input.Substring(index + 1);
		}

		/// <summary>
		/// Removes every character that is not a digit.
		/// </summary>
		/// <param name="value">Input string.</param>
		/// <returns>The input string with all non-digit characters removed.</returns>
		public static string ExtractDigit(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}

			value = Regex.Replace(value, @"[^0123456789]", "");
			return value;
		}

		/// <summary>
		/// Extracts and parses a number.
		/// </summary>
		/// <param name="number">Output string, first part of number.</param>
		/// <param name="accountCode">Output string, second part of number.</param>
		/// <param name="n">Input number.</param>
		public static void ParseNumber(out string number, out string accountCode, string n)
		{
			ParseNumberKeepPunct(out number, out accountCode, n);
			accountCode = ExtractNumber(accountCode);
		}

		/// <summary>
		/// Extracts a number based on phone number format.
		/// </summary>
		/// <param name="n">Input string.</param>
		public static string ExtractNumber(string n)
		{
			if(n == null)
			{
				return String.Empty;
			}

			n = CompressBlanks(n);

			// Numbers that start with "+" keep their punctuation; only a parenthesised area code
			// gets padded with blanks. For example "+44(20)7946" becomes "+44 (20) 7946".
			if((n.Length > 0) && n.StartsWith("+"))
			{
				//
				// international e.164 canonical
				//

				int openParen = n.IndexOf("(", 0, n.Length);
				int closeParen = n.IndexOf(")", 0, n.Length);
				// The group is only reformatted when "(" comes after the first character and ")"
				// follows it.
				if((openParen > 0) && (closeParen > openParen))
				{
					n = LeftString(n, openParen) + " " + n.Substring(openParen, (closeParen - openParen) + 1) +
						" " + RightString(n, (n.Length - closeParen) - 1); 
				}

				return n;
			}

			// Any number that is not international keeps only digits and the dial characters # + ^
			// *.
			n = Regex.Replace(n, @"[^0123456789#\+\^\*]", string.Empty);
			return n;
		}

		/// <summary>
		/// Extracts and parses a number.
		/// </summary>
		/// <param name="number">Output string, first part of number.</param>
		/// <param name="accountCode">Output string, second part of number.</param>
		/// <param name="n">Input number.</param>
		public static void ParseNumberKeepPunct(out string number, out string accountCode, string n)
		{
			// A number with a leading "+" is split on every "^": the first part is the number and
			// the second is the account code, and any further parts are dropped.
			if(CompressBlanks(n).StartsWith("+"))
			{
				string[] numbers = CompressBlanks(n).Split('^');

				number = numbers[0];
				accountCode = (numbers.Length > 1) ? numbers[1] : string.Empty;
				return;
			}
			else
			{
				// With a limit of 5 parts, an input holding two or more "^" produces more than two
				// parts and falls through to the whole-input branch, so it is not split. A null
				// input reaches this line and throws.
				string[] numbers = n.Split(new char[] { '^' }, 5);

				// just want first two strings

				if(numbers.Length == 2)
				{
					number = numbers[0];
					accountCode = numbers[1];

				}
				else
				{
					number = n;
					accountCode = string.Empty;
				}
			}

			if(accountCode.Length > 0)
			{
				// The "^" separator is restored on a non-empty account code, so number +
				// accountCode gives back the punctuated input.
				accountCode = "^" + accountCode;
			}

		}

		/// <summary>
		/// Text before the colon is removed.
		/// </summary>
		/// <param name="s">Input string.</param>
		/// <returns>Input string with scheme prefix removed.</returns>
		public static string TrimPrefix(string s)
		{
			// A null argument throws here. Unlike TrimUriScheme, no argument check is made first.
			int x = s.IndexOf(':');
			if(x == -1)
			{
				return s;
			}
			return s.Substring(x+1);
		}

		/// <summary>
		/// Each ampersand is doubled.
		/// </summary>
		/// <param name="s">Input string.</param>
		/// <returns>Input string with every ampersand doubled.</returns>
		public static string DoubleUpAmpersands(string s)
		{
			return s.Replace("&", "&&");
		}

		/// <summary>
		/// Each ampersand is tripled.
		/// </summary>
		/// <param name="s">Input string.</param>
		/// <returns>Input string with every ampersand tripled.</returns>
		public static string TripleUpAmpersands(string s)
		{
			return s.Replace("&", "&&&");
		}

		/// <summary>
		/// Parse SIP URI.
		/// </summary>
		/// <param name="username">The user part of the address.</param>
		/// <param name="server">The server part of the address.</param>
		/// <param name="token">Input string.</param>
		public static void ParseSIPUri(out string username, out string server, string token)
		{
			username = "";
			server  = "";

			// Tokens that fail validation give two empty outputs instead of an exception.
			if(!AddressValidator.IsValidSipAddress(token))
			{
				return;
			}

			token = TrimPrefix(token);
			int index = token.IndexOf("@");
			if(index == -1)
			{
				username = token;
				return;
			}
			// An "@" at the start or the end leaves both outputs empty, even though text exists on
			// the other side.
			if(index == 0)
			{
				return;
			}
			if(index == token.Length - 1)
			{
				return;
			}

			username = token.Substring(0, index);
			server = token.Substring(index+1,token.Length - (index+1));
		}

		/// <summary>
		/// If there is text after a "@", this routine strips it out.
		/// </summary>
		/// <param name="username">The SIP username to strip out.</param>
		/// <param name="token">Input string.</param>
		public static void ParseSIPUserName(out string username, string token)
		{
			username = "";

			token = TrimPrefix(token);
			int index = token.IndexOf("@");
			if(index == -1)
			{
				username = token;
				return;
			}
			if(index == 0)
			{
				return;
			}

			username = token.Substring(0, index);
		}

		/// <summary>
		/// Name parsing algorithm.
		/// </summary>
		/// <param name="name">Full name string.</param>
		public static ArrayList ParseNameToFirstMiddleLast(string name)
		{
			string firstName = "";
			string middleName = "";
			string lastName = "";

			name = name.Trim();
			// Splitting into at most 3 parts means anything after a second comma is folded into
			// the first and middle names. For example "Smith, John, Paul" gives last "Smith",
			// first "John" and middle "Paul".
			string[] name1 = name.Split(new Char[]{','}, 3);

			if(name1.Length > 1)
			{
				lastName = name1[0].Trim();
				string first_middle = name1[1].Trim();
				if(name1.Length > 2)
				{
					first_middle = first_middle + " " + name1[2].Replace(",", " ").Trim();
				}

				name1 = first_middle.Split(' ');
				firstName = name1[0];
				for(int i = 1; i < name1.Length; i++)
				{
					middleName = middleName + name1[i] + " ";
				}
				middleName = middleName.Trim();
			}
			else if(name1.Length == 1)
			{
				// With no comma, Split returns one part. IndexOf is then -1, and it equals Length
				// - 1 only for an empty name, which puts "" into lastName.
				if(name.IndexOf(",") == (name.Length - 1))
				{
					lastName = name1[0].Trim(); 
				}
				else
				{
					name1 = name.Split(' ');
					if( name1.Length == 1 )
					{
						firstName = name1[0].Trim();
					}
					else if( name1.Length == 2 )
					{
						firstName = name1[0].Trim();
						lastName = name1[1].Trim();
						// A two-word name that begins with a surname particle such as "van" or
						// "de" is kept whole as the last name, so "Van Gogh" gives last name "Van
						// Gogh" and no first name.
						if (firstName.ToLower() == "le" || firstName.ToLower() == "la" || firstName.ToLower() ==  "de"
							 || firstName.ToLower() == "von" ||firstName.ToLower() == "van")
						{
							lastName = firstName + " "+ lastName;
							firstName = "";
						}
						else if( lastName == ExtractDigit(lastName) )
						{
							firstName = firstName + " " + lastName;
							lastName = "";
						}
					}
					else if( name1.Length > 2)
					{
						//get rid of numeric endings
						int numeric_last_name_check = name1.Length - 1;
						// Trailing all-digit words are skipped, stopping at index 0. The words
						// skipped here are still appended to the last name by the loop further
						// down.
						while( (name1[numeric_last_name_check] == ExtractDigit(name1[numeric_last_name_check])) && numeric_last_name_check > 0)
						{
							--numeric_last_name_check;
						}

						string surname_prefix = string.Empty;
						string double_surname_prefix = string.Empty;
						
						// Particles are only looked for after the first word, so the first word
						// always stays the first name whenever there is one.
						if( numeric_last_name_check - 1 > 0 )
						{
							surname_prefix = name1[numeric_last_name_check-1].Trim();
						}
						if( numeric_last_name_check - 2 > 0 )
						{
							double_surname_prefix = name1[numeric_last_name_check-2].Trim();
						}

						if(surname_prefix.ToLower() ==  "de"  || surname_prefix.ToLower() == "le" 
							|| surname_prefix.ToLower() ==  "la" || surname_prefix.ToLower() == "van" || surname_prefix.ToLower() == "von" )
						{
							--numeric_last_name_check;
							if(double_surname_prefix.ToLower() == "de" || double_surname_prefix.ToLower() == "le" 
								|| double_surname_prefix.ToLower() == "la" || double_surname_prefix.ToLower() == "van" || double_surname_prefix.ToLower() == "von" )
							{
								--numeric_last_name_check;
							}
						}

						if( numeric_last_name_check > 0 )
						{
							firstName = name1[0].Trim();
						}
						// The middle name runs from index 1 up to just before the start of the
						// surname. For example "John Paul van Dyke" gives first "John", middle
						// "Paul" and last "van Dyke".
						int end_middle2 = numeric_last_name_check - 1;

						for( int i = numeric_last_name_check; i < name1.Length - 1; ++i )
						{
							lastName = lastName + name1[i].Trim() + " ";
						}

						lastName += name1[name1.Length - 1].Trim();

						for( int i = 1; i < end_middle2; ++i )
						{
							middleName = middleName + name1[i].Trim() + " ";
						}
						if( end_middle2 > 0 )
						{
							middleName += name1[end_middle2].Trim();
						}
					}
				}
			}

			// The result always has three entries in the order first, middle, last, and any entry
			// can be empty.
			ArrayList names = new ArrayList(3);
			names.Add( firstName );
			names.Add( middleName );
			names.Add( lastName );

			return names;
		}

		/// <summary>
		/// Makes sure there is a path delimiter at the end of the specified string.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <remarks>Same as "IncludeTrailingPathDelimiter" except hard codes the path
        /// delimiter as "\".</remarks>
		public static string IncludeTrailingPathDemlimiter(string path)
		{
			// Same rule as IncludeTrailingPathDelimiter, but the separator is always a backslash
			// whatever the platform uses.
			if (RightString(CompressBlanks(path), 1) == @"\")
			{
				return path;
			}
			else
			{
				return CompressBlanks(NotNull(path)) + @"\";
			}
		}

		/// <summary>
		/// Converts the specified phone number to canonical format.
		/// </summary>
		/// <param name="number">Input phone number.</param>
		/// <returns>The phone number with blanks compressed.</returns>
		public static string NumberToCanonical( string number )
		{
			number = CompressBlanks( number );

			// Both branches return the blank-compressed value, and null becomes "".
			if( number.Length <= 0 )
			{
				return number;
			}

			return number;
		}

		/// <summary>
		/// Returns the current local country code.
		/// </summary>
		/// <returns>The country code.</returns>
		public static string GetCountryCode()
		{
			// Every lookup that fails falls back to "1". The three keys are read in a chain: the
			// current location ID, then that location's country ID, then that country's dialling
			// code.
			RegistryKey locKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Locations");
			if(locKey == null)
			{
				return "1";
			}

			// A missing value makes this cast throw. The early return below it also skips Close,
			// so the key is never closed on that path.
			int currentLoc = (int)locKey.GetValue("CurrentID");
			if(currentLoc <= 0)
			{
				return "1";
			}
			locKey.Close();

			locKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Locations\Location" + currentLoc.ToString());
			if(locKey == null)
			{
				return "1";
			}

			int countryLoc = (int)locKey.GetValue("Country");
			locKey.Close();
			if(countryLoc <= 0)
			{
				return "1";
			}

			locKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Country List\" + countryLoc.ToString());
			if(locKey == null)
			{
				return "1";
			}

			int countryCode = (int)locKey.GetValue("CountryCode");
			locKey.Close();
			if(countryCode <=0 )
			{
				return "1";
			}

			return countryCode.ToString();
		}

		/// <summary>
		/// A more accurate way to find the width of string.
		/// </summary>
		/// <param name="g">Active graphics device context.</param>
		/// <param name="text">String to measure.</param>
		/// <param name="font">The font to use in the measurement.</param>
		/// <returns>The width of the text.</returns>
		public static int MeasureAccurateStringWidth(System.Drawing.Graphics g, string text, System.Drawing.Font font)
		{
			System.Drawing.StringFormat sf = new System.Drawing.StringFormat();

			System.Drawing.CharacterRange[] cr = {new System.Drawing.CharacterRange(0, text.Length)};

			sf.SetMeasurableCharacterRanges(cr);

			// The layout box of 10000 by 10000 is only a bound large enough that single-line text
			// is not wrapped or clipped while it is measured. An empty text still produces one
			// range, of zero length.
			System.Drawing.Region[] r = g.MeasureCharacterRanges(text, font, new System.Drawing.RectangleF(0, 0, 10000, 10000), sf);

			return (int)System.Math.Ceiling(r[0].GetBounds(g).Right);
		}

		/// <summary>
		/// Measures the width of text as drawn with the given format (alignment, flags); the
		/// format itself is left unchanged.
		/// </summary>
		public static int MeasureAccurateStringWidth(System.Drawing.Graphics g, string text, System.Drawing.Font font, System.Drawing.StringFormat format)
		{
			using (System.Drawing.StringFormat sf = (System.Drawing.StringFormat)format.Clone())
			{
				System.Drawing.CharacterRange[] cr = {new System.Drawing.CharacterRange(0, text.Length)};

				sf.SetMeasurableCharacterRanges(cr);

				System.Drawing.Region[] r = g.MeasureCharacterRanges(text, font, new System.Drawing.RectangleF(0, 0, 10000, 10000), sf);

				return (int)System.Math.Ceiling(r[0].GetBounds(g).Right);
			}
		}

		/// <summary>
		/// Determines whether the specified String is null or an Empty string.
		/// </summary>
		public static bool IsNullOrEmpty(string s)
		{
			return s == null || s.Length == 0;
		}

		/// <summary>
		/// Converts the value of this instance to its equivalent lowercase form.
		/// Use the casing rules of the invariant culture.
		/// </summary>
		/// <param name="s">the string to be converted to lower case</param>
		/// <returns>a string, as a result of converting the value of this instance to lowercase</returns>
		public static string ToLowerInvariant(string s)
		{
			return s.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string ToUpperInvariant(string value)
		{
			return value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static bool IsSameAddressAndPort(string ip_address1, string port1, string ip_address2, string port2)
		{
			// A port that is not a base-10 integer throws FormatException here, before the address
			// comparison starts.
			return IsSameAddressAndPort(ip_address1, System.Convert.ToInt32(port1, 10), ip_address2, System.Convert.ToInt32(port2, 10));
		}

		public static bool IsSameAddressAndPort(string ip_address1, int port1, string ip_address2, int port2)
		{
			// The ports are compared first so that no DNS lookup is made when the ports already
			// differ.
			if(port1 != port2)
			{
				return false;
			}

			try
			{
				System.Net.IPAddress[] add1 = null;

				if(AddressValidator.IsIPAddress(ip_address1))
				{
					add1 = new System.Net.IPAddress[] { System.Net.IPAddress.Parse(ip_address1) };
				}
				else
				{
					try
					{
						// A host name can resolve to several addresses. The two endpoints match if
						// any address of one equals any address of the other. A failed lookup
						// counts as no match instead of throwing.
						System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostByName(ip_address1);
						add1 = hostEntry.AddressList;
					}
					catch
					{
						return false;
					}
				}

				System.Net.IPAddress[] add2 = null;
				if(AddressValidator.IsIPAddress(ip_address2))
				{
					add2 = new System.Net.IPAddress[] { System.Net.IPAddress.Parse(ip_address2) };
				}
				else
				{
					try
					{
						System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostByName(ip_address2);
						add2 = hostEntry.AddressList;
					}
					catch
					{
						return false;
					}
				}

				foreach(System.Net.IPAddress a1 in add1)
				{
					foreach(System.Net.IPAddress a2 in add2)
					{
						if(a1.Equals(a2))
						{
							return true;
						}
					}
				}
			}
			catch
			{
				return false;
			}

			return false;
		}

		/// <summary>
		/// Shortest number of digits by which a number written without its country or area code
		/// still matches the full number: a local number.
		/// </summary>
		private const int MinimumMatchDigits = 7;

		/// <summary>
		/// The number to dial out of a phone string: the part before any "^" account code, with
		/// only its digits and dial characters kept.
		/// </summary>
		public static string ParseTargetNumber(string n)
		{
			if (n == null)
			{
				return string.Empty;
			}

			string number, accountCode;
			ParseNumberKeepPunct(out number, out accountCode, n);
			return ExtractNumber(number);
		}

		/// <summary>
		/// True when two external numbers reach the same phone: their target digits are equal, or
		/// one is the other without its leading country or area code (at least a local number's
		/// worth of digits must agree).
		/// </summary>
		public static bool PhoneNumbersMatch(string number1, string number2)
		{
			string digits1 = ExtractDigit(ParseTargetNumber(number1));
			string digits2 = ExtractDigit(ParseTargetNumber(number2));

			if (digits1.Length == 0 || digits2.Length == 0)
			{
				return false;
			}
			if (digits1 == digits2)
			{
				return true;
			}

			string shorter = (digits1.Length < digits2.Length) ? digits1 : digits2;
			string longer = (digits1.Length < digits2.Length) ? digits2 : digits1;
			return shorter.Length >= MinimumMatchDigits && longer.EndsWith(shorter);
		}

		/// <summary>
		/// Writes a person's name in the given order: "First Middle Last", or "Last, First Middle".
		/// The name may come in either form, so formatting a formatted name again gives the same
		/// text.
		/// </summary>
		public static string FormatDisplayName(string name, SyriFen.Search.NameDisplayFormat format)
		{
			if (name == null || name.Trim().Length == 0)
			{
				return NotNull(name);
			}

			ArrayList names = ParseNameToFirstMiddleLast(name);
			string first = (string)names[0];
			string middle = (string)names[1];
			string last = (string)names[2];
			string firstMiddle = CompressBlanks(first + " " + middle);

			if (format == SyriFen.Search.NameDisplayFormat.LastFirstMiddle && last.Length > 0 && firstMiddle.Length > 0)
			{
				return last + ", " + firstMiddle;
			}
			return CompressBlanks(firstMiddle + " " + last);
		}

		/// <summary>
		/// True for a TCP/UDP port number, 1 to 65535, written in decimal digits.
		/// </summary>
		public static bool IsValidPort(string port)
		{
			if (port == null)
			{
				return false;
			}

			port = port.Trim();
			if (port.Length == 0 || port.Length > 5 || ExtractDigit(port) != port)
			{
				return false;
			}

			int value = int.Parse(port);
			return value > 0 && value <= 65535;
		}

		/// <summary>
		/// True when the name is written in Chinese characters: every character other than blanks
		/// is a CJK ideograph.
		/// </summary>
		public static bool IsChineseName(string name)
		{
			if (name == null || name.Trim().Length == 0)
			{
				return false;
			}

			foreach (char c in name)
			{
				if (char.IsWhiteSpace(c))
				{
					continue;
				}
				if (!((c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF') || (c >= '\uF900' && c <= '\uFAFF')))
				{
					return false;
				}
			}
			return true;
		}
	}
}
