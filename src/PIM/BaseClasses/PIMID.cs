using System;
using System.Text.RegularExpressions;

namespace SyriFen.PIM.BaseClasses
{
	internal sealed class PIMID
	{
		private PIMID()
		{}

		public static string BuildID(string source, string key)
		{
			// The source may contain only lower-case ASCII letters; an empty source also passes
			// this check.
			if (!Regex.IsMatch(source, "^[a-z]*$"))
				throw new ArgumentException(ExceptionStrings.BadSourceName, "source");

			if (source == "outlook" && key.StartsWith("Item/"))
				return key.Substring(5);

			return "pim://" + source + "/" + key;
		}

		public static void ParseID(string id, out string source, out string key)
		{
			source = null;
			key = null;

			if (id == null)
				throw new ArgumentNullException();

			if (Regex.Match(id, "^([a-fA-F0-9]{2,2})+$").Success)
			{
				source = "outlook";
				key = "Item/" + id;
			}
			else
			{
				// parse the URI
				Uri uri;
				try { uri = new Uri(id, true); }
				catch (UriFormatException) { throw new ArgumentException(ExceptionStrings.BadID); }

				// identify source
				if (uri.Scheme != "pim") throw new ArgumentException(ExceptionStrings.BadScheme);
				source = uri.Host;

				// get key
				key = uri.AbsolutePath.Substring(1);
			}
		}
	}
}
