/*
 * Holds the shared constants and lookup data for a static partial class that works with smart
 * tags: a tag type identifier, a set of word delimiter characters, regular expressions for whole
 * and partly typed phone numbers, extensions and two-word capitalized names, and two collections
 * of display names. Every member here is a constant or a static readonly field set when the type
 * initializes, so there is no call order to keep. The using line gives the smart tag library
 * namespace the short alias SmartTag.
 */
using SmartTag = Add_inExpress.Microsoft_Word_XP.SmartTags;
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Elderix.YourAssistant.SmartTag
{
    public static partial class Tools
    {
        /// <summary>
        /// Being a public const, this identifier is copied into any assembly that reads it when
        /// that assembly is compiled, so changing it means rebuilding every assembly that uses it.
        /// </summary>
        public const string STName = "schema-syrifen-com/ya#smarttagtdial";

        /// <summary>
        /// The characters treated as word breaks: space, hyphen, period, exclamation and question
        /// marks, comma, semicolon, colon, double and single quote, braces, square brackets,
        /// carriage return and line feed. Order carries no meaning here; each character stands on
        /// its own.
        /// </summary>
        private const string delimiters = " -.!?,;:\"'{}[]\r\n";

        /// <summary>
        /// Matches text that may still grow into a phone number: an optional lead of "(", "+",
        /// digits and ")", then any run of digits, underscore, dot, dash, star, hash, space,
        /// parentheses or comma, then an optional "|" with digits, then an optional "^" with 2 to
        /// 11 digits and one "#", or "^" with 2 to 12 digits. Every part is optional, so the empty
        /// string matches. Example: "(+44) 20-7" matches, with "(+44)" as the lead and " 20-7" from
        /// the character class, while "12a" fails because letters are not allowed.
        /// </summary>
        private const string partialPhoneRegExp         = @"^(\(?\+?[0-9]*\)?)?[0-9_\.\-\*\# \(\),]*(\|[0-9]*)?((\^([0-9]){2,11}(#){1})|(\^([0-9]){2,12}))?$";
        /// <summary>
        /// Matches an extension prefix on its own: "x", "ext" or "Ext", each optionally followed by
        /// any one character, since the dot is unescaped, then at most one whitespace character.
        /// Matching is case sensitive, so "ext." and "Ext " match but "EXT" does not.
        /// </summary>
        private const string partialInPhRegExp          = @"^(x|x.|ext|ext.|Ext|Ext.)\s?$";
        /// <summary>
        /// A complete phone number has three parts. The first is an optional country part: "+" or
        /// "+ " (also optional), 1 to 4 digits and one optional "-", "." or whitespace. The second
        /// is an optional area part: either 2 to 4 digits with optional parentheses, or one digit
        /// in parentheses followed by 1 to 4 digits, then an optional separator. The third is a
        /// required subscriber part: 2 digits, optional whitespace, 1 to 4 digits, an optional
        /// separator and 1 to 4 digits. Trace of "+44 (20) 7946 0958": the country part takes "+44
        /// ", the area part takes "(20) ", and the subscriber part takes "79", "46", " " and
        /// "0958".
        /// </summary>
        private const string phRegExp                   = @"^((\+|\+\s)?\d{1,4}[-.\s]?)?((\(?\d{2,4}\)?|\(\d{1}\)\s?\d{1,4})[-.\s]?)?(\d{2}[\s]?\d{1,4}[-.\s]?\d{1,4})$";
        /// <summary>
        /// Uses the same prefix rules as the partial extension pattern, followed by exactly 3 to 5
        /// digits. "ext. 1234" matches, while "x12" (too few digits) and "x123456" (too many) fail.
        /// </summary>
        private const string inPhRegExp                 = @"^(x|x.|ext|ext.|Ext|Ext.)\s?\d{3,5}$";
        /// <summary>
        /// Two words separated by one whitespace character. The first word starts with capitals and
        /// continues with any letters. The second word starts with capitals and needs at least one
        /// lowercase letter or right single quotation mark (U+2019) after them. Example: "Main
        /// Street" matches and "Main STREET" fails. "Main Street’s" with U+2019 matches, but a
        /// straight apostrophe fails.
        /// </summary>
        private const string fullName                   = @"^[A-Z]+[a-zA-Z]*\s[A-Z]+([a-z]|\u2019|\u2019s|u2018|u2018)+[a-zA-Z]*$";
        /// <summary>
        /// A single lowercase s. Many dictionary keys below are a name with this letter appended
        /// and no apostrophe, beside other keys that keep the apostrophe.
        /// </summary>
        private const string possessiveEnding           = @"s";

        /// <summary>
        /// Maps a word as it may appear in text to the display name it stands for. Keys include a
        /// given name, a surname, or either one with "s" or "'s" appended, so several keys share
        /// one value, and some values are a single word. The default comparer is ordinal and case
        /// sensitive, so a lowercased word finds no entry. A duplicate key in this initializer
        /// throws when the type initializes, which makes the class unusable. The field reference is
        /// readonly, but the contents can still be changed by any code in the assembly.
        /// </summary>
        internal static readonly Dictionary<string, string> names = new Dictionary<string,string>{
                                                                    {"Adam","Adam Fairbrook"},
                                                                    {"Adams","Adam Fairbrook"},
                                                                    {"Brian","Brian Holloway"},
                                                                    {"Brians","Brian Holloway"},
                                                                    {"Carl","Carl Penrose"},
                                                                    {"Carls","Carl Penrose"},
                                                                    {"Diane","Diane Whitcombe"},
                                                                    {"Whitcombes","Diane Whitcombe"},
                                                                    {"Edward","Edward Linford"},
                                                                    {"Linfords","Edward Linford"},
                                                                    {"Frank","Frank Delaney"},
                                                                    {"Delaneys","Frank Delaney"},
                                                                    {"Gary","Gary Tolland"},  
                                                                    {"Garys","Gary Tolland"},
                                                                    {"Harold","Harold Brennick"},
                                                                    {"Brennicks","Harold Brennick"},
                                                                    {"Ivan","Ivan Marsh"},
                                                                    {"Marshs","Ivan Marsh"},
                                                                    {"Jack","Jack Stanwell"},
                                                                    {"Stanwells","Jack Stanwell"},
                                                                    {"Keith","Keith Ramsey"},
                                                                    {"Ramseys","Keith Ramsey"},
                                                                    {"Leon","Leon Hartley"},
                                                                    {"Leon's","Leon Hartley"},
                                                                    {"Nora","Nora Castell"},
                                                                    {"Castells","Nora Castell"},
                                                                    {"Oscar","Oscar Whitby"},
                                                                    {"Whitbys","Oscar Whitby"},
                                                                    {"Philip","Philip Garner"},
                                                                    {"Garners","Philip Garner"},
                                                                    {"Rachel","Rachel Vance"},
                                                                    {"Vances","Rachel Vance"},
                                                                    {"Stuart","Stuart Ellery"},
                                                                    {"Ellerys","Stuart Ellery"},
                                                                    {"Trevor","Trevor Ashdown"},
                                                                    {"Trevor's","Trevor Ashdown"},
                                                                    {"Ursula","Ursula Kingsley"},
                                                                    {"Kingsleys","Ursula Kingsley"},
                                                                    {"Vera","Vera Holbrook"},
                                                                    {"Wanda","Wanda"},
                                                                    {"Wandas","Wanda"},
                                                                    {"Walter","Walter Quill"},
			                                                        {"Quills","Walter Quill"},
                                                                    {"Yvonne","Yvonne Harker"},
                                                                    {"Harkers","Yvonne Harker"},
                                                                    {"Zoe","Zoe Pendleton"},
                                                                    {"Pendleton's","Zoe Pendleton"},
                                                                    {"Alice","Alice Morrow"},
                                                                    {"Morrow's","Alice Morrow"},
                                                                    {"Bella","Bella Radcliffe"},
                                                                    {"Radcliffe's","Bella Radcliffe"},
                                                                    {"Cyril","Cyril Banning"},
                                                                    {"Banning's","Cyril Banning"},
                                                                    {"Daphne","Daphne Rowley"},
                                                                    {"Rowley","Daphne Rowley"},
                                                                    {"Elsie","Elsie Trent"},
                                                                    {"Trent's","Elsie Trent"},
                                                                    {"Fiona","Fiona Ashby"},
                                                                    {"Ashby's","Fiona Ashby"},
                                                                    {"Gordon","Gordon Hale"},
                                                                    {"Hale's","Gordon Hale"},
                                                                    {"Hazel","Hazel Corbin"},
			                                                        {"Corbin","Hazel Corbin"},
                                                                    {"Isaac","Isaac Pembury"},
			                                                        {"Pembury","Isaac Pembury"},
                                                                    {"Jonas","Jonas Keller"},
                                                                    {"Keller","Jonas Keller"},
                                                                    {"Kurt","Kurt Landry"},
                                                                    {"Landry","Kurt Landry"},
                                                                    {"Lydia","Lydia Fenwick"},
			                                                        {"Fenwick","Lydia Fenwick"},
                                                                    {"Mona","Mona"},
			                                                        {"Monna","Mona"},
                                                                    {"Nadia","Nadia Crane"},
                                                                    {"Crane","Nadia Crane"},
                                                                    {"Olive","Olive Dunmore"},
                                                                    {"Dunmore","Olive Dunmore"},
                                                                    {"Pia","Pia"},
                                                                    {"Pias","Pia"},
                                                                    {"Rosa","Rosa Wexley"},
                                                                    {"Wexley","Rosa Wexley"},
                                                                    {"Sally","Sally Thorne"},
                                                                    {"Thorne","Sally Thorne"},
                                                                    {"Tobias","Tobias Renn"},
                                                                    {"Renn","Tobias Renn"},
                                                                    {"Ulrich","Ulrich"},
                                                                    {"Ulrichs","Ulrich"}, 
                                                                    {"Victor","Victor Lamb"},
                                                                    {"Lamb","Victor Lamb"},
                                                                    {"Wade's","Wade's"},
                                                                    {"Rowan's","Rowan's"},
                                                                    {"Anders","Anders Bekker"},
                                                                    {"Bekker","Anders Bekker"},
                                                                    {"Freya","Freya Dawlish"},
                                                                    {"Dawlishs","Freya Dawlish"},
                                                                    {"Milo","Milo Parkin"},
                                                                    {"Gwen","Gwen Marsh"},
                                                                    {"Hilda","Iris"},
			                                                        {"Hildas","Iris"},
                                                                    {"Hilda's","Iris"},
                                                                   };

        /// <summary>
        /// A fixed list of display names in the order written. It is not built from the dictionary
        /// values: some entries here are shorter forms or have no dictionary entry at all, so an
        /// edit to one collection is not reflected in the other. Only the array reference is
        /// readonly; its elements can still be replaced.
        /// </summary>
        private static readonly String[] nameList = new String[]{"Adam Fairbrook", "Brian Holloway", "Carl Penrose", "Diane Whitcombe", "Edward Linford", "Frank Delaney", "Gary Tolland", "Harold Brennick",  
                                   "Ivan Marsh", "Jack Stanwell", "Keith Ramsey", "Leon Hartley", "Nora Castell", "Oscar Whitby", "Philip Garner", "Rachel Vance", "Stuart Ellery", "Trevor Ashdown", "Ursula Kingsley", "Zoe Pendleton", "Milo Parkin",
                                   "Vera Holbrook", "Walter Quill", "Yvonne Harker", "Nell", "Alice Morrow", "Bella Radcliffe", "Cyril Banning", "Daphne Rowley", "Elsie Trent", "Fiona Ashby", "Gordon Hale", "Hazel Corbin", "Isaac Pembury",
                                   "Jonas Keller", "Kurt Landry", "Dueling Banjos", "Lydia Fenwick", "Mona", "Nadia Crane", "Olive Dunmore", "Pia", "Petra K", "Rosa Wexley", "Sally Thorne", "Tobias Renn", "Wanda", "Ulrich", "Boris", "Victor Lamb",
                                   "Mei", "Wade", "Gwen", "Rowan", "Anders Bekker", "Lars", "Freya"
                                  };
    }
}
