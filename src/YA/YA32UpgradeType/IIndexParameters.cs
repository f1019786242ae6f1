/*
 * Exposes an index's location, its ID and its replaceable data source parameters.
 */
namespace SyriFen.YA.YA32UpgradeType
{
	using System.Xml.Serialization;

	internal interface IIndexParameters
	{
		string Location { get; }
		string ID { get; }
		IDataSourceParameters DataSourceParameters { get; set; }
	}
}
