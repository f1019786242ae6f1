using System.Text.RegularExpressions;
namespace SyriFen.PIM
{
	public sealed class PIMID
	{
		private PIMID() {}
        static string GetSource(Match m)
		{
			return m.Success ? m.Groups[ 1 ].Value : null;
		}
		public static string GetKey(Match m)
		{
			return m.Success ? m.Groups[ 2 ].Value : null;
		}
        static Match GetMatch(string id)
		{
		    return Regex.Match (id, @"pim://(\w+)/(.*)");
		}
		public static string BuildID(string source, string key)
		{
		    // Source names may contain only lowercase ASCII letters. For example, "abc" passes,
		    // while "Abc" or "a1" throws ArgumentException.
		    if ( !Regex.IsMatch ( source, @"^[a-z]*$" ) )
            {
			    throw new System.ArgumentException ( BaseClasses.ExceptionStrings.BadSourceName, "source" );
		    }
		    // For the special source, a key starting with Item/ loses that prefix. BuildID with
		    // key "Item/0A1B" gives "0A1B", and ParseID maps that back to the same source and key.
		    if ( source=="outlook" && key.StartsWith ( "Item/" ) )
            {
			    return key.Substring ( 5 );
		    }
		    return "pim://" + source + "/" + key;
		}
		public static void  ParseID(string id, out string source, out string key)
		{
			source = null;
			key = null;

			if (id == null)
			{
				throw new System.ArgumentNullException();
			}

		    if ( Regex.Match ( id, @"^([a-fA-F0-9]{2,2})+$" ).Success )
			{
				source = "outlook";
				key = "Item/" + id;
				return;
			}

            Match m = GetMatch(id);
            if (!m.Success)
            {
                throw new System.FormatException();
            }
			source = GetSource(m);
			key = GetKey(m);
		}
		public static bool IsValid(string id)
		{
		    return GetMatch(id).Success;
		}

		public static string GetWeakType(IItem item)
		{
			if (item == null)
			{
				throw new System.ArgumentException("item");
			}
			string source, key;
			ParseID(item.ID, out source, out key);
			return source + "/" + item.ItemType;
		}
	}
}
