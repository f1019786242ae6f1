/*
 * Implements the index parameter interface explicitly, so its members are reachable only through
 * that interface.
 */
namespace SyriFen.YA.YA32UpgradeType
{
	using System;
	using System.Xml.Serialization;

	[Serializable()]
	internal class IndexParameters : IIndexParameters
	{
		string IIndexParameters.Location { get { return location; } }
		string IIndexParameters.ID { get { return id; } }
		IDataSourceParameters IIndexParameters.DataSourceParameters { get { return dsParams; } set { dsParams = value; } }

		/// <summary>
		/// Null until set through the interface property.
		/// </summary>
		private IDataSourceParameters dsParams;
		/// <summary>
		/// Location and ID start as empty strings, not null, and this class never reassigns them.
		/// </summary>
		private string location = string.Empty;
		private string id = string.Empty;
	}
}
