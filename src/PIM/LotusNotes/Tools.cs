using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Domino;
using SyriFen.Contacts;
using SyriFen.Text;

namespace SyriFen.PIM.LotusNotes
{
	/// <summary>
	/// Helpers for reading Notes documents: item values, IDs, dates and addresses, and the
	/// documents named by a Notes drag.
	/// </summary>
	internal class Tools
	{
		/// <summary>
		/// Clipboard format Notes uses for the documents it drags.
		/// </summary>
		private const string DragFormat = "Notes Private Data";

		private Tools()
		{
		}

		/// <summary>
		/// Returns the first value of a Notes item, or an empty string when it is missing or empty.
		/// </summary>
		public static string GetItemValue(NotesDocument doc, string name)
		{
			Array values = doc.GetItemValue(name) as Array;
			if (values == null || values.Length < 1)
				return string.Empty;
			object value = values.GetValue(0);
			return (value == null) ? string.Empty : value.ToString();
		}

		public static string GetID(NotesDocument doc)
		{
			return doc.UniversalID;
		}

		public static string GetNotesUrl(NotesDocument doc)
		{
			return doc.NotesURL;
		}

		public static string GetDbTitle(NotesDatabase db)
		{
			return db.Title;
		}

		/// <summary>
		/// Parses a Notes date value as text; text that is no date gives DateTime.MinValue.
		/// </summary>
		public static DateTime StringToDate(string value)
		{
			DateTime date;
			if (value != null && DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
				return date;
			if (value != null && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date;
			return DateTime.MinValue;
		}

		/// <summary>
		/// Makes an e-mail from a Notes address: "Name &lt;address&gt;", an Internet address, or a
		/// hierarchical name such as "CN=Jane Doe/O=Org", whose common name becomes the label.
		/// </summary>
		public static IEmail CreateEmail(string address)
		{
			if (address == null)
				return new Email(string.Empty, string.Empty);

			address = address.Trim();
			int open = address.LastIndexOf('<');
			int close = address.LastIndexOf('>');
			if (open >= 0 && close > open)
			{
				string name = address.Substring(0, open).Trim().Trim('"');
				return new Email(name, address.Substring(open + 1, close - open - 1).Trim());
			}
			if (AddressValidator.IsValidEmail(address))
				return new Email(string.Empty, address);

			string label = address;
			if (label.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
				label = label.Substring(3);
			int slash = label.IndexOf('/');
			if (slash >= 0)
				label = label.Substring(0, slash);
			return new Email(label, address);
		}

		/// <summary>
		/// Every value of the item, each as an e-mail.
		/// </summary>
		public static IEmail[] GetRecipients(NotesDocument doc, string name)
		{
			ArrayList recipients = new ArrayList();
			Array values = doc.GetItemValue(name) as Array;
			if (values != null)
			{
				foreach (object value in values)
				{
					if (value != null && value.ToString().Length > 0)
						recipients.Add(CreateEmail(value.ToString()));
				}
			}
			return (IEmail[]) recipients.ToArray(typeof(IEmail));
		}

		/// <summary>
		/// The document with the given universal ID from the first database holding it, or null.
		/// </summary>
		public static NotesDocument GetDocument(string unid, ArrayList databases)
		{
			foreach (NotesDatabase db in databases)
			{
				try
				{
					NotesDocument doc = db.GetDocumentByUNID(unid);
					if (doc != null)
						return doc;
				}
				catch (Exception)
				{
					// The COM call throws when the database has no such document.
				}
			}
			return null;
		}

		/// <summary>
		/// True when Notes is installed: its App Paths entry exists.
		/// </summary>
		public static bool IsRun()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.NotesAppPathRegKey);
			if (key == null)
				return false;
			key.Close();
			return true;
		}

		public static bool IsDataForMe(IDataObject data)
		{
			return data != null && data.GetDataPresent(DragFormat);
		}

		/// <summary>
		/// The items of the documents a Notes drag names. Each document appears in the drag text
		/// as "&lt;NOTE c0fe:-630S3D--:-630S3K- ...&gt;"; the pairs after the first field, without
		/// their sign, form the universal ID.
		/// </summary>
		public static object GetSelectedItems(IDataObject data, ArrayList databases)
		{
			string text = data.GetData(DragFormat) as string;
			if (text == null)
			{
				System.IO.Stream stream = data.GetData(DragFormat) as System.IO.Stream;
				if (stream == null)
					return null;
				byte[] buffer = new byte[stream.Length];
				stream.Read(buffer, 0, buffer.Length);
				text = Encoding.Default.GetString(buffer);
			}

			ArrayList items = new ArrayList();
			int pos = text.IndexOf("<NOTE ");
			while (pos >= 0)
			{
				int end = text.IndexOf('>', pos);
				if (end < 0)
					break;
				string id = text.Substring(pos + 6, end - pos - 6);
				int space = id.IndexOf(' ');
				if (space >= 0)
					id = id.Substring(0, space);

				string[] parts = id.Split(':', '-');
				StringBuilder unid = new StringBuilder();
				for (int i = 0; i < parts.Length; i++)
				{
					if ((i % 2) == 0)
						unid.Append(parts[i].Length > 2 ? parts[i].Substring(2) : string.Empty);
					else
						unid.Append(parts[i]);
				}

				IItem item = ItemFactory.Create(GetDocument(unid.ToString(), databases));
				if (item != null)
					items.Add(item);
				pos = text.IndexOf("<NOTE ", end);
			}
			return items;
		}
	}
}
