/*
 * Helpers shared by the WAB classes. They cover hex encoding that turns entry ids into ID branches
 * and back, logging that annotates MAPI error codes with their constant names, and binary search
 * over tag-sorted property arrays. They also build items by object type and split a data-object
 * entry id list buffer into separate entry ids.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using MAPISharp;

namespace SyriFen.PIM.WAB
{
	/// <summary>
	/// This class holds utility functions which we use for MAPI related tasks.
	/// </summary>

	internal class Tools
	{
		/// <summary>
		/// Maps each MAPIError field value to the field's name; two fields sharing a value would
		/// make Add throw in the static constructor.
		/// </summary>
		private static readonly Hashtable ErrorMap;

		private Tools()
		{
		}

		static Tools()
		{
			ErrorMap = new Hashtable();
			foreach (FieldInfo fi in typeof(MAPIError).GetFields())
				ErrorMap.Add(fi.GetValue(null), fi.Name);
		}

		/// <summary>
		/// Returns a symbol for an MAPI error. This only works for constants in
		/// the MAPIError class.
		/// </summary>

		public static string GetErrorString(int error)
		{
			string name = (string) ErrorMap[error];
			// Codes that are not MAPIError constants give an empty string.
			return name ?? "";
		}

		/// <summary>
		/// Encodes a byte array into a hexadecimal string.
		/// </summary>

		public static string EncodeBinary(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			// Two uppercase hex digits per byte: bytes 0A FF give "0AFF".
			StringBuilder builder = new StringBuilder();
			foreach (byte ch in data)
				builder.Append(ch.ToString("X2", CultureInfo.InvariantCulture));
			return builder.ToString();
		}

		/// <summary>
		/// Converts a character into a hex digit.
		/// </summary>

		private static byte Hex(char ch)
		{
			if (ch >= '0' && ch <= '9')
				return (byte) (ch - '0');
			else if (ch >= 'A' && ch <= 'F')
				return (byte) (ch - 'A' + 10);
			else if (ch >= 'a' && ch <= 'f')
				return (byte) (ch - 'a' + 10);
			// Characters outside the three digit ranges count as 0.
			return 0;
		}

		/// <summary>
		/// Decodes a hex string into a byte array.
		/// </summary>

		public static byte[] DecodeBinary(string str)
		{
			if (str == null)
				throw new ArgumentNullException("str");

			// Each character shifts the byte left four bits and ORs in its digit. The byte drops
			// the high bits, so each pair ends up whole at index i/2. For "0AFF": 00, 0A, then AF,
			// then F0|F = FF, giving bytes 0A FF. Expects an even-length string.
			byte value = 0;
			byte[] result = new byte[str.Length >> 1];
			for (int i = 0; i < str.Length; i++)
			{
				value <<= 4;
				value |= Hex(str[i]);
				result[i >> 1] = value;
			}
			return result;
		}

		public static string BuildID(byte[] entryid)
		{
			// A null entry id still yields an ID, under the fixed Decoy branch.
			string branch = (entryid != null) ? Tools.EncodeBinary(entryid) :
				"Decoy";
			return PIMID.BuildID("wab", branch);
		}

		public static void Warn(string msg, Exception ex)
		{
			SyriFen.Application.Log.LogWarning("WAB", msg);
			if (ex != null)
			{
				SyriFen.Application.Log.LogWarning("WAB", "The "
					+ "following exception generated the above warning.");
				Tools.Log(ex);
			}
		}

		public static void Warn(string msg)
		{
			Warn(msg, null);
		}

		public static void Log(MAPIException ex)
		{
			// A missing entry is logged only as a warning, with no exception details.
			if (ex.HResult == MAPIError.MAPI_E_NOT_FOUND)
			{
				SyriFen.Application.Log.LogWarning("WAB", "Entry or "
					+ "object is not present.");
				return;
			}
			string msg = ex.Message;
			// Nonzero codes are prefixed with eight hex digits and the matching MAPIError name, or
			// nothing if there is no match.
			if (ex.HResult != 0)
				msg = String.Format(CultureInfo.InvariantCulture,
					"{0:X8} ({1}): {2}", ex.HResult, Tools.GetErrorString(
					ex.HResult), ex.Message);
			SyriFen.Application.Log.LogInfo("WAB", msg);
			SyriFen.Application.Log.LogException("WAB", ex);
		}

		public static void Log(Exception ex)
		{
			SyriFen.Application.Log.LogException("WAB", ex);
		}

		private class CellSorter : IComparer
		{
			public int Compare(object x, object y)
			{
				MAPICell xcell = (MAPICell) x;
				MAPICell ycell = (MAPICell) y;
				// Orders cells by ascending tag; Find's binary search depends on this order.
				return xcell.Tag.CompareTo(ycell.Tag);
			}
		}

		public static void Sort(MAPICell[] cells)
		{
			Array.Sort(cells, new CellSorter());
		}

		private class CellFinder : IComparer
		{
			public int Compare(object x, object y)
			{
				MAPICell xcell = (MAPICell) x;
				// Array.BinarySearch passes the array element first and the searched value second,
				// so y is the bare tag.
				int itag = (int) y;
				return xcell.Tag.CompareTo(itag);
			}
		}

		public static object Find(MAPICell[] cells, int tag, object defval)
		{
			int pos = -1;
			// String tags may be stored in either Unicode or ANSI form, so both variants are
			// searched, Unicode first.
			if (MAPITag.IsString(tag))
			{
				if (pos < 0)
					pos = Array.BinarySearch(cells, MAPITag.ToUnicode(tag),
						new CellFinder());
				if (pos < 0)
					pos = Array.BinarySearch(cells, MAPITag.ToAnsi(tag),
						new CellFinder());
			}
			// we are only sure when dealing with archaic types
			else if (pos < 0)
				pos = Array.BinarySearch(cells, tag, new CellFinder());
			if (pos >= 0)
			{
				MAPICell cell = cells[pos];
				// A cell found with a null value is treated as absent and yields the default.
				if (cell.Value != null)
					return cell.Value;
			}
			return defval;
		}

		public static void Dispose(params object[] items)
		{
			foreach (object item in items)
			{
				// Nulls and objects that are not disposable are skipped, so callers can pass
				// fields that were never set.
				IDisposable x = item as IDisposable;
				if (x != null)
					x.Dispose();
			}
		}

		/// <summary>
		/// This returns the particular item based on type.
		/// </summary>

		public static IItem GetItem(PIMSource source, MAPICell[] cells)
		{
			// A missing object type reads as 0.
			int type = (int) Tools.Find(cells, MAPITag.PR_OBJECT_TYPE, 0);
			if (type == MAPIObjectType.MailUser)
				return new AddressBookItem(source, cells);
			return new Item(source, cells);
		}

		private static int ReadInt32(byte[] buf, long pos)
		{
			// Keeps the four bytes read inside the buffer and throws the same exception as the
			// other layout checks.
			if (pos < 0 || pos > buf.Length - 4L)
				throw new IndexOutOfRangeException();
			return BitConverter.ToInt32(buf, (int) pos);
		}

		public static byte[][] GetEntryIDList(byte[] buf)
		{
			if (buf == null)
				throw new ArgumentNullException("buf");

			// The int at offset 4 gives the distance past 8 to the count; for example, 0 puts the
			// count at offset 8 and the first entry at 16.
			long pos = (long) ReadInt32(buf, 4) + 8;

			int count = ReadInt32(buf, pos);
			pos += 8;

			// every entry needs at least its 8 bytes of header
			if (count < 0 || count > (buf.Length - pos) / 8)
				throw new IndexOutOfRangeException();
			
			int i = 0;
			byte[][] result = new byte[count][];
			while (i < count)
			{
				// entryid areas are encased inside 4-byte flags on both ends
				int total = ReadInt32(buf, pos + 4);
				// Each entry has a length at offset 4 and data at offset 8. For example, an entry
				// at 16 with length 3 covers bytes 24 to 26, and the next entry starts at 27.
				if (total < 0 || total > buf.Length - (pos + 8))
					throw new IndexOutOfRangeException();
				byte[] date = new byte[total];
				Array.Copy(buf, (int) (pos + 8), date, 0, total);
				result[i++] = date;
				pos += total + 8L;
			}
			return result;
		}
	}
}
