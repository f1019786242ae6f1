using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SyriFen.Branding;
using Xunit;

namespace YA.Tests
{
	public class BrandingTests
	{
		[Fact]
		public void AppBrandReadsTheProductNameFromABrandFile()
		{
			Brand brand = new Brand();
			brand.SetElement("Product Name", "en", "Test Assistant");
			string file = Path.GetTempFileName();
			try
			{
				using (FileStream stream = File.Create(file))
					new BinaryFormatter().Serialize(stream, brand);
				AppBrand.Initialize(file);
				Assert.Equal("Test Assistant", AppBrand.GetElement("Product Name", "en"));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
