using System;
using System.Collections;
using System.Resources;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using SyriFen.Branding;

namespace SyriFen.Library
{
	/// <summary>
	/// Loads strings form our custom string table format.
	/// </summary>
	public class LocalizationHelper
	{
		// Constants
		public const string ProductNameBrandingKey		= "[Product Name]";
		/// <summary>
		/// Kept in sync by hand with ProductNameBrandingKey; ReplaceProductName strips the brackets
		/// to form the lookup key.
		/// </summary>
		private const string shortProductNameBrandingKey	= "[Short Product Name]";
		public const string DefaultLanguageName			= "English";

		// Total list of cultures we support (both .net and custom)
		// Key = code (ie. en-US), Value = CultureInfo instance.
		private static readonly Hashtable allSupportedCultures;

		// Available langauges (our localized cultures)
		// Key = code (ie. en-US), Value = Language
		private static readonly Hashtable languageNames;

		// Key = language name, Value = code (ie. en-US)
		private static readonly Hashtable languageCodes;

		/// <summary>ResourceManager.baseName.ToString() -&gt; Hashtable (id -&gt; localized string)</summary>
		private static readonly Hashtable RMToStringCache = new Hashtable(10);

		/// <summary>Holds the current culture.</summary>
		private static CultureInfo currentCulture;

		// guards all static state of this class
		private static readonly object syncObject = new object();

		private LocalizationHelper() { }

		static LocalizationHelper()
		{
			// Initialize Language Names

			// HARD CODED / English-2-English  Names
			// Here we hard code the translated name.
			// In general, this can not be avoided.
			languageNames = new Hashtable();
			// The two tables must stay exact inverses, and each display name must be unique.
			languageNames.Add("en-US", DefaultLanguageName);
			languageNames.Add("en-GB", "English (UK)");
			languageNames.Add("ko-KR", "Korean");
			languageNames.Add("nl-NL", "Nederlands");
			languageNames.Add("fr-CA", "Français (Canada)");
			languageNames.Add("de-DE", "Deutsch");
			languageNames.Add("pt-PT", "Português");
			languageNames.Add("it-IT", "Italiano");
			languageNames.Add("pt-BR", "Português (Brasil)");
			languageNames.Add("es-MX", "Español (LA)");
			languageNames.Add("fr-FR", "Français (Europe)");
			languageNames.Add("es-ES", "Español (Europa)");
			languageNames.Add("tr-TR", "Turkish (Turkey)");
			languageNames.Add("ru-RU", "Russian (Russia)");
			languageNames.Add("zh-CN", "简体中文（中国）");
			languageNames.Add("zh-TW", "繁體中文");
			languageNames.Add("ar-AE", "العَرَبِيَّة  (U.A.E. Test)");

			// Initialize Language Codes
			languageCodes = new Hashtable();
			languageCodes.Add(DefaultLanguageName, "en-US");
			languageCodes.Add("English (UK)", "en-GB");
			languageCodes.Add("Korean", "ko-KR");
			languageCodes.Add("Nederlands", "nl-NL");
			languageCodes.Add("Français (Canada)", "fr-CA");
			languageCodes.Add("Deutsch", "de-DE");
			languageCodes.Add("Português", "pt-PT");
			languageCodes.Add("Italiano", "it-IT");
			languageCodes.Add("Português (Brasil)", "pt-BR");
			languageCodes.Add("Español (LA)", "es-MX");
			languageCodes.Add("Français (Europe)", "fr-FR");
			languageCodes.Add("Español (Europa)", "es-ES"); 
			languageCodes.Add("Turkish (Turkey)", "tr-TR");
			languageCodes.Add("Russian (Russia)", "ru-RU");
			languageCodes.Add("简体中文（中国）", "zh-CN");
			languageCodes.Add("繁體中文", "zh-TW");
			languageCodes.Add("العَرَبِيَّة  (U.A.E. Test)", "ar-AE");

			// Initialize All supported cultures
			allSupportedCultures = new Hashtable();
			// Culture names are keys; the invariant culture's empty name is included too.
			CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

			foreach(CultureInfo cultureInfo in cultures)
			{
				allSupportedCultures[cultureInfo.Name] = cultureInfo;
			}

			// this must be set after allSupportedCultures has been intitialized
			currentCulture = new CultureInfo(((string)languageCodes[DefaultLanguageName]), true);
		}



		/// <summary>
		/// The format of this function is an in-house invention that results in the following services ...
		/// *Each string specified in the input is prefixed with it's ID (for example "STR_ABOUTWINDOW_CustomerInfo_1")
		///  this allows the developer to continually add entries/rearrange strings/update the string table w/o corrupting
		///  output of the function called. In essence this allows a way to structure out message /format/ strings in a 
		///  somewhat separate fashion when translating, ID tags are stripped out after lookup.
		///
		/// *Multiple lookups can be combined in one string using the '#' delimeter
		///  this is provided so that certain phrases don't have to type configured, for example many phrases include a hyperlink but
		///  provide different context formats for the link.
		/// 
		/// *Variable substition similar to printf is provided: the parts of the input that follow "%%" delimeters replace
		/// the occurrences of the token "%{0}" in the looked up strings, in order.
		/// </summary>
		/// <param name="input">Combination of ID tags and formatting tags</param>
		/// <param name="rm">ResourceManager that contains localized strings</param>
		/// <returns>fully constructed string ready to overwrite the control it was originaly loaded from (caption/text/messagebox text).</returns>

		public static string LoadString(string input,ResourceManager rm)
		{
			lock(syncObject)
			{
				// Returns empty and reads rm only for non-empty input, so a null rm is tolerated
				// here.
				if(input == null || input.Length < 1)
				{
					return string.Empty;
				}

				string[] tags = getTags(input);
				string[] subs = getSubstituteStrings(input);
			
				// Cached by BaseName only, so two managers with the same base name share a single
				// cache.
				Hashtable ht = RMToStringCache[rm.BaseName] as Hashtable;
				if(ht == null)
				{
					// Adding string resources to a hashtable is very slow,
					// but it turns out reading the resource values from
					// the hashtable is very fast. 
					ht = new Hashtable(50);
					RMToStringCache.Add(rm.BaseName, ht);
				}

				string output = "";
				bool foundFailingTag = false;
				foreach(string text in tags)
				{
					// The literal two-character sequence \n is passed through and only turned into
					// a newline further down.
					if(text == @"\n")
					{
						// this handles strings that already contain formatting tags i.e. configuration/config#STR_CONFIGURATION,100,1
						output += text;
						continue;
					}

					// Try to get the string from the cache table (faster than manager)
					string strData = ht[text] as string;

					if (strData == null)
					{
						// String not found in cached table, load from manager (and add to cache)
						strData = rm.GetString(text);
						if(strData == null)
						{
							// String not found, insert placeholder text
							foundFailingTag = true;
							// Missing strings are logged and left empty rather than thrown.
							Application.Log.LogError("LocalizationHelper.LoadString","ERROR could not find string " + text + " in string resources!");
							strData = "";
						}
						else
						{
							// Remove quotes from beginning and end of string.
							// We can not include quotes at the beginning of end of the strings.
							//
							string surroundingQuote = "\"";
							// Strips every leading and trailing quote, not just one pair.
							strData = strData.Trim(surroundingQuote.ToCharArray());

							// doubled quotes within the string are unescaped
							strData = strData.Replace("\"\"", "\"");
						
							ht.Add(text, strData);
						}
					}

					// Every segment gets a trailing space, so "A#B" becomes "a b " before the trim
					// below.
					output += strData + " ";
				}

				// String loaded, do % format replacement if nobody complained
				// if we've found a failing tag we don't have to do any conversion
				if(!foundFailingTag)
				{
					// The i-th %% part replaces the first remaining %{0}. Extra parts are dropped,
					// and any leftover tokens stay as they are.
					for(int i = 0; i < subs.Length; i++)
					{
						int idx = output.IndexOf("%{0}");
						if(idx != -1)
						{
							output = output.Remove(idx,4);
							output = output.Insert(idx,subs[i]);
						}
					}
				}

				// remove the extra ' ' we added 
				if(output.EndsWith(" "))
				{
					// Only one space is removed, even when the last segment was empty.
					output = output.Remove(output.Length-1,1);
				}

				// replace backslashes with escapes
				string temp = output.Replace(@"\\","YA4BACKs"); // have to temporarily do this since string may contain both escapes and backslashes \\\\n

				// calc final with newlines
				string temp2 = temp.Replace(@"\n","\n");
				
				// unescape any backslashes
				string outputFinal = temp2.Replace("YA4BACKs",@"\");

				// replace product name ([Product Name]) and short product name ([Short Product Name])
				outputFinal = ReplaceProductName(outputFinal);

				return outputFinal;
			}
		}






		/// <summary>
		/// Make the proper localized name for a langauge
		/// </summary>
		/// <param name="code">
		/// Language code
		/// Ex:
		///		en-US
		///		de-DE
		/// </param>
		/// <returns>
		///		The display name of the language.
		/// </returns>	
		public static string GetLanguageName(string code)
		{
			lock(syncObject)
			{
				// The custom names take precedence over the framework's native names.
				string lang = languageNames[code] as string;
				if(lang != null)
				{
					return lang;
				}

				CultureInfo ci = allSupportedCultures[code] as CultureInfo;
				if(ci != null)
				{
					// A real culture that is not in the table falls back to its native name.
					return ci.NativeName;
				}

				// This should not happen.
				// Do not update localized string since it's just junk anyway.
				return "Unknown";
			}
		}


		/// <summary>
		/// Get the language code given the language name.
		/// </summary>
		/// <param name="name">
		///		The name language
		///	</param>
		/// <returns>
		///		If found: langauge code 
		///		If not found: empty string
		/// </returns>
		public static string GetLanguageCode(string name)
		{
			lock(syncObject)
			{
				string code = languageCodes[name] as string;
				if(code != null)
				{
					return code;
				}

				return "";
			}
		}

		/// <summary>
		/// Return the language codes of the languages we include in our application environment.
		/// </summary>
		/// <param name="executableLocation">
		/// Directory where our executable live.
		/// The localized resource dll must be present in their own directory.
		/// </param>
		/// <returns>
		///		Array of language code
		///	</returns>
		public static string[] GetInstalledLanguages(string executableLocation)
		{
			lock(syncObject)
			{
				// get all directories with the name of a language in them (ie. 'en-US')
				ArrayList results = new ArrayList();
				// Expects the path of a file such as the executable, since its directory name is
				// taken first.
				DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(executableLocation));
				foreach(DirectoryInfo t in d.GetDirectories())
				{
					string ccode = t.Name;

					// skip directories whose name is not a known culture code
					// Arabic is left out since the number positioning is reversed
					if(!IsADotNetCulture(ccode) || ccode == "ar-AE")
					{
						continue;
					}

					// only count directories that contain localized resource dlls
					bool localizedResources = false;
					foreach(FileInfo file in t.GetFiles())
					{
						// The comparison is case-sensitive, so ".DLL" is not counted.
						if(file.Extension == ".dll")
						{
							localizedResources = true;
							break;
						}
					}
					if(!localizedResources)
						continue;

					results.Add(ccode);
				}

				string[] r = new string[results.Count];
				results.CopyTo(r);
				return r;
			}
		}



		public static bool IsDotNetCulture(string cultureCode)
		{
			lock(syncObject)
			{
				if(cultureCode == null)
				{
					return false;
				}

				return allSupportedCultures.ContainsKey(cultureCode);
			}
		}



		/// <summary>Change the current culture used.</summary>
		/// <param name="culture">The new current culture.</param>
		public static void SetCurrentCulture(CultureInfo culture)
		{
			lock(syncObject)
			{
				if(culture == null)
				{
					throw new ArgumentNullException("culture", "Can not set current culture to null.");
				}

				currentCulture = culture;
				// Resource lookups above pass no culture, so the cache is cleared on every culture
				// change.
				RMToStringCache.Clear(); // cached strings are in wrong language now
			}
		}


		/// <summary> replace product name placeholders in string</summary>
		public static string ReplaceProductName(string s)
		{
			lock(syncObject)
			{
				// [Product Name]
				if(s.IndexOf(ProductNameBrandingKey) >= 0)
				{
					// The lookup key is "Product Name", with the brackets stripped, together with
					// the current culture name.
					string brandedName = (string)AppBrand.GetElement(ProductNameBrandingKey.Substring(1,ProductNameBrandingKey.Length-2),currentCulture.Name);
					s = s.Replace(ProductNameBrandingKey, brandedName);
				}
 
				// [Short Product Name]
				if(s.IndexOf(shortProductNameBrandingKey) >= 0)
				{
					string brandedName = (string)AppBrand.GetElement(shortProductNameBrandingKey.Substring(1,shortProductNameBrandingKey.Length-2),currentCulture.Name);
					s = s.Replace(shortProductNameBrandingKey, brandedName);
				}

				return s;
			}
		}

		// Private Helpers
		private static string[] getTags(string input)
		{
			// Tags are only the text before the first %%; '#' separates lookups.
			string[] tokens = Regex.Split(input,"%%");
			string[] tagStrings = Regex.Split(tokens[0],"#");

			return tagStrings;
		}

		private static string[] getSubstituteStrings(string input)
		{
			string[] tokens = Regex.Split(input,"%%");
			// Backslashes are doubled so that the escape handling in LoadString brings them back
			// as single literal backslashes.
			string[] substitutionStrings = new string[tokens.Length-1];
			for(int i = 0;i < substitutionStrings.Length;i++)
			{
				substitutionStrings[i] = tokens[i + 1].Replace(@"\",@"\\");
			}
			return substitutionStrings;
		}

		private static bool IsADotNetCulture(string code)
		{
			if(code == null)
			{
				return false;
			}

			if(allSupportedCultures.ContainsKey(code))
			{
				return true;
			}

			return false;
		}

	}
}
