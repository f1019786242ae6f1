using System;
using System.Text.RegularExpressions;

namespace Elderix.YourAssistant.SmartTag
{
    public static partial class Tools
    {
        /// <summary>
        /// Checks one word, or several words joined with spaces, for a phone number, an extension
        /// or a known name. Delimiters around the text are not part of the token, so token is the
        /// part of text that is recognized; it is empty when nothing is.
        /// </summary>
        public static bool IsValidToken(string text, out string token)
        {
            token = text.Trim(delimiters.ToCharArray());
            if (token.Length > 0)
            {
                // phone number or extension
                if (Regex.IsMatch(token, phRegExp) || Regex.IsMatch(token, inPhRegExp))
                    return true;

                // full name of a known person
                if (Regex.IsMatch(token, fullName) && IsListedName(token))
                    return true;

                // one name that stands for a known person
                string name;
                if (names.TryGetValue(token, out name) && Regex.IsMatch(name, fullName) && IsListedName(name))
                    return true;
            }
            token = String.Empty;
            return false;
        }

        /// <summary>
        /// True while the text may still grow into a token when the next word is added: a phone
        /// number or an extension prefix being typed, or the leading words of a known full name.
        /// </summary>
        public static bool IsPartialToken(string text)
        {
            if (Regex.IsMatch(text, partialPhoneRegExp) || Regex.IsMatch(text, partialInPhRegExp))
                return true;

            foreach (string name in nameList)
            {
                if (name.StartsWith(text + ' ', StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A full name is listed as it is or without its plural or possessive ending ("s", "’"
        /// or "’s").
        /// </summary>
        private static bool IsListedName(string name)
        {
            if (Array.IndexOf(nameList, name) >= 0)
                return true;

            if (name.EndsWith(possessiveEnding, StringComparison.Ordinal))
                name = name.Substring(0, name.Length - possessiveEnding.Length);
            name = name.TrimEnd('\u2019');
            return Array.IndexOf(nameList, name) >= 0;
        }
    }
}
