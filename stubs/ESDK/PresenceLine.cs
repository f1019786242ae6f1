// Part of the stand-in for the WiredRed ESDK control and server (stubs/ESDK, stubs/PresenceServer): the
// line the control and the server exchange over TCP, a command and its fields separated by tabs, with
// backslash, tab and line breaks escaped inside a field.
using System.Collections;
using System.IO;
using System.Text;

namespace Stubs.ESDK
{
	public static class PresenceLine
	{
		public static void Write(TextWriter writer, params object[] fields)
		{
			StringBuilder line = new StringBuilder();
			foreach (object field in fields)
			{
				if (line.Length > 0)
					line.Append('\t');
				foreach (char c in field.ToString())
				{
					if (c == '\\') line.Append("\\\\");
					else if (c == '\t') line.Append("\\t");
					else if (c == '\n') line.Append("\\n");
					else if (c == '\r') line.Append("\\r");
					else line.Append(c);
				}
			}
			lock (writer)
			{
				writer.Write(line.Append('\n').ToString());
				writer.Flush();
			}
		}

		/// <summary>The fields of the next line; null at the end of the stream.</summary>
		public static string[] Read(TextReader reader)
		{
			string line = reader.ReadLine();
			if (line == null)
				return null;
			ArrayList fields = new ArrayList();
			StringBuilder field = new StringBuilder();
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (c == '\t')
				{
					fields.Add(field.ToString());
					field.Length = 0;
				}
				else if (c == '\\' && i + 1 < line.Length)
				{
					c = line[++i];
					field.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					field.Append(c);
			}
			fields.Add(field.ToString());
			return (string[])fields.ToArray(typeof(string));
		}
	}
}
