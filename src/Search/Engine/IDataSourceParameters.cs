namespace SyriFen.Search.Engine
{
	/// <summary>
	/// Data Source Factories must not expect that the DsP passed to it is cloned.
	/// It is the object's responsibility to ensure that it is immutable.
	/// </summary>
	public interface IDataSourceParameters
	{
		/// <summary>
		/// The factory responsible for creating this DataSource must have this ID.
		/// </summary>
		string DataSourceTypeID
		{
			get;
		}

		object Parameters
		{
			get;
		}
        //Attachment Passwords
        string[] Passwords
        {
            get;
            set;
        }

	}
}
