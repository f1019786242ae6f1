/*
 * Static helpers over the native Windows Installer msi library. They read product properties by
 * product code and list related product codes by upgrade code.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
namespace SyriFen.PIM
{
	public sealed class MsiTools
	{
		private MsiTools() {}
		[DllImport("msi", CharSet=CharSet.Unicode)]
		private static extern int MsiEnumRelatedProducts(string upgradeCode, int reserved, int index, StringBuilder productCode);
		[DllImport("msi", CharSet=CharSet.Unicode)]
		private static extern int MsiGetProductInfo(string productCode, string propertyName, StringBuilder value, ref int length);
	    public static string GetProductInfo(string productCode, string properyName)
        {
	        StringBuilder sb = new StringBuilder(512);
	        int size = sb.Capacity;
	        // The buffer capacity is passed in through size, and a zero result means success. Any
	        // other result yields an empty string.
	        if (MsiGetProductInfo(productCode, properyName, sb, ref size) == 0)
		        return sb.ToString();
	        return string.Empty;
        }
        public static StringCollection GetRelatedProducts(params string[] upgradeCodes)
        {
            StringCollection col = new StringCollection();
            foreach (string upgradecode in upgradeCodes)
            {
                StringBuilder sb = new StringBuilder();
		        sb.Capacity = 39;
		        int index = 0;
                // The index runs up from zero until the call returns nonzero, and each related
                // product code is collected. Codes from all the upgrade codes go into one
                // collection with no duplicate check, so a product related to two of them appears
                // twice.
                while (MsiEnumRelatedProducts(upgradecode, 0, index++, sb) == 0)
                    col.Add ( sb.ToString() );
            }
            return col;
        }
        public static string GetProductVersion(string productCode)
        {
	        return GetProductInfo(productCode, "VersionString");
        }
	    public static string GetTargetDir(string productCode)
        {
	        return GetProductInfo(productCode, "InstallLocation");
        }
    }
}
