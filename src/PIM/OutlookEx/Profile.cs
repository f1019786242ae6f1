namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// One row of the MAPI profile table.
	/// </summary>
	internal class Profile : IProfile
	{
		readonly string name;
		readonly bool def;
		readonly bool password;

		public Profile( string name, bool def, bool password )
		{
			this.name = name;
			this.def = def;
			this.password = password;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public bool Default
		{
			get
			{
				return def;
			}
		}

		public bool Password
		{
			get
			{
				return password;
			}
		}
	}
}
