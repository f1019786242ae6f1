/*
 * Describes a data source by its type ID, its parameter object and its settable passwords.
 */
namespace SyriFen.YA.YA32UpgradeType
{
	using System.Xml.Serialization;

	public interface IDataSourceParameters
	{
		string DataSourceTypeID { get; }
		object Parameters { get; }
		string[] Passwords { get; set; }
	}
}
