using System;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// Use this interface to pass index related information to the search
	/// engine. The search engine indexes all the documents contained under the folders 
	/// passed to it by checking against the filters passed to it by this interface.
	/// If the filters array is null, then all the documents encountered under those 
	/// specified folders is indexed. Regular expressions are not allowed in this context.
	/// No wildcard characters may be used to describe a folder. Instead an array of folder
	/// names may be specified.
	/// </summary>
	public interface IIndexParameters
	{
		string Location
		{
			get;
		}

		string ID
		{
			get;
		}

		IDataSourceParameters DataSourceParameters
		{
			get;
			set;
		}

		string[] Folders
		{
			get;
		}

		string[] Filters
		{
			get;
		}
	}

	/// <summary>
	/// Using IndexParameters is more convenient than creating a clone just for implementing IIndexParameters
	/// for every type of IIndexParameters
	/// </summary>
	[Serializable]
	public class IndexParameters : IIndexParameters
	{
		private string location;
		private string id;
		private IDataSourceParameters dsParams;
		private string[] folders;
		private string[] filters;

		/// <summary>
		/// The arrays and the parameters object are stored as given, not copied, so a caller that
		/// changes them later also changes this instance.
		/// </summary>
		public IndexParameters(string _location, 
			string _id, IDataSourceParameters _dataSourceParams, string[] _folders, 
			string[] _filters)
		{
			location = _location;
			id = _id;
			dsParams = _dataSourceParams;
			folders = _folders;
			filters = _filters;
		}

		#region IIndexParameters Members

		public virtual string Location
		{
			get
			{
				return location;
			}
		}

		public virtual string ID
		{
			get
			{
				return id;
			}
		}

		/// <summary>
		/// The setter is the only way to change an instance after it is built.
		/// </summary>
		public virtual IDataSourceParameters DataSourceParameters
		{
			get
			{
				return dsParams;
			}
			set
			{
				dsParams = value;
			}
		}

		public virtual string[] Folders
		{
			get
			{
				return folders;
			}
		}

		public virtual string[] Filters
		{
			get
			{
				return filters;
			}
		}

		#endregion
	}
}
