// Stand-in for ADOX.Column: name, type and size of a column, as Jet reports them for its
// declaration (text columns are Unicode; MEMO has no size).
using System;
using System.Text.RegularExpressions;

namespace ADOX
{
	public class Column
	{
		private readonly string name;
		private readonly DataTypeEnum type;
		private readonly int definedSize;
		private readonly Properties properties = new Properties();

		internal Column(string name, string declaredType)
		{
			this.name = name;
			Match size = Regex.Match(declaredType, @"\(\s*(\d+)\s*\)");
			definedSize = size.Success ? int.Parse(size.Groups[1].Value) : 0;
			string typeName = declaredType.Split('(')[0].Trim().ToUpperInvariant();
			switch (typeName)
			{
				case "VARCHAR":
				case "NVARCHAR":
				case "TEXT":
					type = DataTypeEnum.adVarWChar;
					break;
				case "MEMO":
					type = DataTypeEnum.adLongVarWChar;
					break;
				case "BIT":
					type = DataTypeEnum.adBoolean;
					break;
				case "DATETIME":
					type = DataTypeEnum.adDate;
					break;
				case "DECIMAL":
					type = DataTypeEnum.adNumeric;
					break;
				default:
					type = DataTypeEnum.adInteger;
					break;
			}
		}

		public string Name
		{
			get { return name; }
		}

		public DataTypeEnum Type
		{
			get { return type; }
		}

		public int DefinedSize
		{
			get { return definedSize; }
		}

		public Properties Properties
		{
			get { return properties; }
		}
	}
}
