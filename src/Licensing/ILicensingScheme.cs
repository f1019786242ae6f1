/*
 * Names a set of features; Clone is a property, not a method.
 */
using SyriFen.Licensing;

namespace SyriFen.Licensing
{
	public interface ILicensingScheme
	{
		string ID{get;set;}
		string Name{get;set;}
		IFeature[] Features{get;set;}
		ILicensingScheme Clone{get;}
	}
}
