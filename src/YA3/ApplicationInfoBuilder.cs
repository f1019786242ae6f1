using SyriFen.Application;
using SyriFen.ErrorReporting;
using SyriFen.Library;

namespace SyriFen.YA3
{
	/// <summary>
	/// Describes the client in its error reports: the product, its branded name, the company and
	/// the version, with the client's log file sent along.
	/// </summary>
	public class ApplicationInfoBuilder : IApplicationInfoBuilder
	{
		public ApplicationInfo BuildApplicationInfo()
		{
			ApplicationInfo info = new ApplicationInfo();
			info.ProductId = System.Windows.Forms.Application.ProductName;
			info.ProductName = LocalizationHelper.ReplaceProductName(LocalizationHelper.ProductNameBrandingKey);
			info.CompanyName = System.Windows.Forms.Application.CompanyName;
			info.ProductVersion = System.Windows.Forms.Application.ProductVersion;
			info.ApplicationFiles.Add(Log.FileName);
			return info;
		}
	}
}
