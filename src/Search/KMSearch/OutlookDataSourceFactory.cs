using SyriFen.Search.Engine;

namespace SyriFen.Search.KMSearch {
	/// <summary>
	/// Implementation of the IDataSourceFactory interface for the MS Outlook datasource.
	/// </summary>
	public class OutlookDataSourceFactory : IDataSourceFactory {
		public IDataSource CreateDataSource(object dataSourceParameters) {
			// Parameters are ignored, and every call returns a new instance.
			return new OutlookDataSource();
		}
	}
}
