using System;

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// An ACT! database the source reads: its file and the login used for it. Logon opens an
	/// ACT! framework on the file; Framework is that session.
	/// </summary>
	public class Database : IDatabase, IDatabaseAdmin
	{
		private string name;
		private string fileName;
		private string userName;
		private string password;
		private object framework;
		private readonly IActServiceProvider service;

		internal Database( string name, string fileName, string userName, string password, IActServiceProvider service )
		{
			this.name = name;
			this.fileName = fileName;
			this.userName = userName;
			this.password = password;
			this.service = service;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		public bool Logon()
		{
			if ( framework == null )
				framework = service.CreateFramework( name );
			if ( !service.IsLoggedOn( framework ) )
				service.LogOn( framework, fileName, userName, password );
			return service.IsLoggedOn( framework );
		}

		public void LogOff()
		{
			if ( framework != null && service.IsLoggedOn( framework ) )
				service.LogOff( framework );
		}

		public bool IsLoggedOn
		{
			get { return framework != null && service.IsLoggedOn( framework ); }
		}

		public object Framework
		{
			get { return framework; }
		}
	}
}
