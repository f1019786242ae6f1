/*
 * Describes a feature whose Enabled flag alone can be set.
 */
namespace SyriFen.Licensing
{
	public interface IFeature
	{
		int ID {get;}
		string Name {get;}
		string Description {get;}
		bool Enabled {get;set;}
		int Seats {get;}
	}
}
