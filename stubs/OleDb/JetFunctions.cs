// Stand-in for the Jet expression functions the program's SQL uses that SQLite lacks or answers
// otherwise: LIKE with Jet's [list] and [!list] patterns, and DatePart (dates are kept as text).
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.OleDb
{
	/// <summary>
	/// "value LIKE pattern" as Jet matches it through OLE DB: % any run, _ one character,
	/// [abc], [a-z] and [!abc] one character of (or not of) a list, case ignored.
	/// </summary>
	[SqliteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
	internal sealed class JetLike : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			if (args[0] is DBNull || args[1] is DBNull)
				return DBNull.Value;
			string pattern = Convert.ToString(args[0], CultureInfo.InvariantCulture);
			StringBuilder regex = new StringBuilder("^");
			for (int i = 0; i < pattern.Length; i++)
			{
				char c = pattern[i];
				int close = c == '[' ? pattern.IndexOf(']', i + 1) : -1;
				if (c == '%')
					regex.Append(".*");
				else if (c == '_')
					regex.Append('.');
				else if (close > i + 1)
				{
					string list = pattern.Substring(i + 1, close - i - 1);
					bool not = list[0] == '!' && list.Length > 1;
					regex.Append(not ? "[^" : "[").Append(Regex.Escape(not ? list.Substring(1) : list)).Append(']');
					i = close;
				}
				else
					regex.Append(Regex.Escape(c.ToString()));
			}
			string value = Convert.ToString(args[1], CultureInfo.InvariantCulture);
			return Regex.IsMatch(value, regex.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline) ? 1 : 0;
		}
	}

	/// <summary>
	/// DatePart(interval, date) for the year, month and day ("yyyy", "m", "d").
	/// </summary>
	[SqliteFunction(Name = "datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
	internal sealed class JetDatePart : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			if (args[1] is DBNull)
				return DBNull.Value;
			DateTime date = DateTime.Parse(Convert.ToString(args[1], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			switch (Convert.ToString(args[0], CultureInfo.InvariantCulture).ToLowerInvariant())
			{
				case "yyyy": return date.Year;
				case "m": return date.Month;
				case "d": return date.Day;
			}
			throw new ArgumentException("Invalid procedure call: DatePart('" + args[0] + "')");
		}
	}
}
