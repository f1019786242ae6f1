/*
 * Turns text dropped from three Notes releases into usable data. GetNotes8Ids reads an XML payload
 * and GetNotes7Ids a flat text stream, and each returns document id strings. GetData6 reads a
 * tab-separated address list into address book items. The Notes 7 path cuts its text with
 * SplitByString, which GetOffsets and GetStrings implement together. GetData6 rebuilds rows with
 * ParseData, rejects any drag whose header is not a Name list, and then sorts each remaining
 * column into email, phone or short name. Null input gives an empty result on each of the three
 * public paths.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using SyriFen.Text;

namespace SyriFen.PIM.LotusNotes
{
   public class DataParser
   {
      /// <summary>
      /// One id comes from each child of the root element that has exactly two child nodes, taken
      /// from the first child's text; all other children are skipped.
      /// </summary>
      public static string[] GetNotes8Ids( string data ) 
      {
         ArrayList ids = new ArrayList();
         if (data != null)
         {
            // If the payload is malformed, Load throws an XmlException, which is swallowed below,
            // so the caller gets an empty array instead of an exception.
            try
            {
               XmlDocument doc = new XmlDocument();
               // With the resolver cleared, the parser loads no external DTD or entity that the
               // payload names.
               doc.XmlResolver = null;
               doc.Load( new StringReader( data ) );

               XmlElement element = doc.DocumentElement;
               XmlNodeList nodeList = element.ChildNodes;
               foreach (XmlNode node in nodeList)
               {
                  XmlNodeList contents = node.ChildNodes;
                  if (contents.Count == 2)
                  {
                     XmlNode elementSource = contents[0];
                     string notesId = ExtractId(elementSource.InnerText);
                     ids.Add(notesId);                 
                  }
               }
            }
            catch (XmlException)
            {
            }
         }
         return ids.ToArray( typeof (string) ) as string[];
      }

      /// <summary>
      /// Keeps the part before the first '?' and returns its last '/'-separated segment, so
      /// "a/b/c?x" gives "c"; text with no '/' comes back whole up to the '?'.
      /// </summary>
      private static string ExtractId(string text)
      {
         string[] header = text.Split('?');
         if (header.Length > 0)
         {
            string[] result = header[0].Split('/');
            int index = result.Length;
            if (index > 0)
               return result[index - 1];
         }
         return string.Empty;
      }

      /// <summary>
      /// Reads Notes 7 drag text. Text before the first "HYPERLINK" marker is skipped, and each
      /// later segment long enough to hold them yields the 32 characters that start 61 characters in.
      /// </summary>
      public static string[] GetNotes7Ids( string data ) 
      {
         ArrayList ids = new ArrayList();
         if (data != null)
         {
            string[] values = SplitByString(data, "HYPERLINK");
            if (values.Length > 1)
            {
               for (int i = 1; i < values.Length; i++)
               {
                  // The slice below needs 61 + 32 = 93 characters, so shorter segments are
                  // skipped.
                  if (values[i].Length < 93)
                     continue;
                  String scale = values[i].Substring(61, 32);
                  ids.Add(scale);
               }
            }
         }
         return ids.ToArray( typeof (string) ) as string[];
      }

      /// <summary>
      /// Reads a Notes 6 address drag: ParseData supplies the rows, the header must pass
      /// IsValidDragData, and each later row becomes one AddressBookItem whose first column is the
      /// name.
      /// </summary>
      public static ArrayList GetData6( string data ) 
      {
         ArrayList results = new ArrayList();
         if (data == null || data.Length == 0)
            return results;

         string[] rows = ParseData(data);
         if (rows.Length == 1 && rows[0].Length == 0)
            return results;

         string header = rows[0];
         if (!IsValidDragData(header.Trim('\t', '\r', ' ')))
            return results;

         for (int i = 1; i < rows.Length; i++)
         {
            ArrayList columns = GetColumns(rows[i]);
            // A row with no non-empty columns stops the scan and returns only the items built so
            // far, so any rows after it are dropped.
            if (columns.Count == 0)
               return results;

            ArrayList emails = new ArrayList();
            ArrayList phones = new ArrayList();

            string name = (string)columns[0];
            string shortName = string.Empty;
            columns.RemoveAt(0);
            // Only the first column that qualifies becomes the short name; this flag blocks all
            // later ones.
            bool skipAddShortName = false;

            foreach (string input in columns)
            {
               // A column counts as an email if it is a valid address or a Notes-style address
               // that contains the contact's own name, a '/' and an '@'.
               if (AddressValidator.IsValidEmail(input) || IsNotesAddress(name, input))
               {
                  emails.Add(new SyriFen.Contacts.Email(PimResources.GetString("email"), input));
               }
               else
               {
                  // A ':' separates type from value, with ')' as the fallback. "Office: 555 1234"
                  // gives type "Office" and value "555 1234", and "(Home) 5551234" splits at index
                  // 5 into "Home" and "5551234" after parentheses and spaces are trimmed.
                  int index = input.IndexOf(':');
                  if (index == -1)
                     index = input.IndexOf(')');

                  bool eatPhoneNumber = false;
                  if (index != -1)
                  {
                     string phoneType = StringTools.LeftString(input, index).Trim('(', ')');
                     string val = StringTools.RightString(input, input.Length - index - 1).Trim(); 

                     // A value with more than two digits marks the column as a number even when it
                     // fails the checks below, so it can never become the short name.
                     if (PhoneParser.ExtractNumber(val).Length > 2)
                     {
                        // eat the phone number.
                        eatPhoneNumber = true;
                     }

                     // A valid phone or SIP value is stored with its type and ends the work on
                     // that column; anything else falls through to the short-name test.
                     if (PhoneParser.IsValidPhone(val) || AddressValidator.IsValidSipAddress(val))
                     {
                        phones.Add(new SyriFen.Contacts.Phone(phoneType, val));
                        continue;
                     }
                  }

                  // A column that contains '/' is never taken as the short name.
                  if (!eatPhoneNumber && !skipAddShortName && input.IndexOf('/') == -1)
                  {
                     shortName = input;
                     skipAddShortName = true;
                  }
               }
            }

            IAddressBookItem item = new AddressBookItem(name, shortName, emails,phones);
            results.Add(item);
         }

         return results;
      }

      /// <summary>
      /// Splits on a whole string rather than a single character: GetOffsets finds the matches and
      /// GetStrings cuts around them, giving one more piece than there are matches.
      /// </summary>
      static string[] SplitByString( string stringToSplit, string splitterString ) 
      {
         int offset = 0;
         int[] offsets = GetOffsets( stringToSplit, splitterString, ref offset );
         string[] strings = GetStrings( stringToSplit, splitterString, offset, offsets );

         return strings;
      }

      /// <summary>
      /// offset is the match count. Splitting "aXYbXYc" on "XY" gives offsets 1 and 4 and the
      /// pieces "a" (before the first match), "b" (between the matches) and "c" (after the last);
      /// with no match the whole string is the only piece.
      /// </summary>
      static string[] GetStrings( string stringToSplit, string splitterString, int offset, int[] offsets ) 
      {
         string[] strings = new string[offset + 1];
         if ( offset == 0 ) 
         {
            strings[0] = stringToSplit;
         }
            else
         {
            offset--;

            strings[0] = stringToSplit.Substring( 0, offsets[0] );

            for ( int y = 0; y < offset; y++ ) 
            {
               strings[y + 1] = stringToSplit.Substring( offsets[y] + splitterString.Length, offsets[y + 1] - offsets[y] - splitterString.Length );
            }

            strings[offset + 1] = stringToSplit.Substring( offsets[offset] + splitterString.Length );
         }

         return strings;
      }

      /// <summary>
      /// Scans left to right, records where each match starts and resumes after it, so matches
      /// never overlap; offset ends as the number of matches found.
      /// </summary>
      static int[] GetOffsets( string stringToSplit, string splitterString, ref int offset ) 
      {
         int k = 0;
         int[] offsets = new int[( stringToSplit.Length ) + 1];
         while ( k < stringToSplit.Length ) 
         {
            int matchIndex = stringToSplit.IndexOf( splitterString, k );
            if ( matchIndex != -1 ) 
            {
               offsets[offset++] = matchIndex;
               k = matchIndex + splitterString.Length;
            }
            else
            {
               k = stringToSplit.Length;
            }
         }

         return offsets;
      }

      private static bool IsNotesAddress(string name, string input)
      {
         // All three tests must pass: for the name "N", the column "N/Dept@Dom" matches.
         return input.IndexOf(name) != -1 && input.IndexOf('/') != -1 && input.IndexOf('@') != -1;
      }

      private static ArrayList GetColumns(string row)
      {
         // Empty pieces are dropped, so runs of separators create no blank columns.
         string[] result = row.Split(new char[] { '\r', '\n', '\t' } );
         ArrayList results = new ArrayList();
         foreach (string col in result)
         {
            if (col.Length == 0)
               continue;

            results.Add(col);
         }
         return results;
      }

      private static bool IsValidDragData(string row)
      {
         // The header needs at least two tab-separated fields and must start with "Name"; a
         // "Group" header or any other first field is logged and rejected.
         string[] name = row.Split('\t');
         if (name.Length <= 1)
            return false;

         string temp = name[0];
         if (temp == "Group")
         {
            SyriFen.Application.Log.LogError("PIM", "Dragging groups is not supported.");
            return false;
         }

         if (temp != "Name")
         {
            SyriFen.Application.Log.LogError("PIM", string.Format("Cannot drag {0} items in Notes 6.", temp));
            return false;
         }
         
         return true;
      }

      private static string[] ParseData(string data)
      {
         string result = data;
         // The order of these replaces matters. A line break followed by two tabs continues the
         // same row, so it is joined with a tab first; otherwise the next replace would read it as
         // a new row. Each remaining CR LF tab becomes a backspace character, which then separates
         // the rows, so "Name\tX\r\n\tA\tB" becomes the rows "Name\tX" and "A\tB".
         result = result.Replace("\t\r\n\t\t", "\t");
         result = result.Replace("\r\n\t", "\x0008");
         return result.Split('\x0008');
      }
   }
}
