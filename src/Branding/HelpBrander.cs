/*
 * Base for installer steps that brand help content: Brand deserializes the bytes through
 * BrandCAHelper and passes the result to the subclass's BrandHelp, returning false on a
 * serialization error.
 */
namespace SyriFen.Branding
{
	public abstract class HelpBrander
	{
		#region public methods
		public abstract bool BrandHelp(Brand brand, string installDir);

		public bool Brand(byte[] brandBytes, string installDir)
		{
			try 
			{
				Brand brand = BrandCAHelper.GetBrandObject(brandBytes);
				return BrandHelp(brand, installDir);
			}
			catch (System.Runtime.Serialization.SerializationException)
			{
				return false;
			}
		}
		#endregion
	}
}
