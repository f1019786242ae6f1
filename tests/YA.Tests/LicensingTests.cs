using System.IO;
using System.Reflection;
using SyriFen.Framework;
using SyriFen.Licensing;
using SyriFen.YA3;
using SyriFen.YA3.Licensing;
using Xunit;

namespace YA.Tests
{
	public class LicensingTests
	{
		private static LicenseLoader.Result SaveAndLoad(ILicense license)
		{
			string file = Path.GetTempFileName();
			try
			{
				string error;
				Assert.Equal(LicenseLoader.Result.OK, LicenseLoader.SaveLicense(file, license, out error));
				ILicense loaded;
				return LicenseLoader.LoadLicense(LicenseIdentityFactory.CreateYAClientLicenseIdentity(), file, out loaded, out error, false);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TheDefaultClientLicenseLoadsAsADemonstration()
		{
			Assert.Equal(LicenseLoader.Result.Demonstration, SaveAndLoad(YALicenseFactory.CreateDefaultYAClientLicense()));
		}

		[Fact]
		public void LicensedFeaturesAreTurnedOn()
		{
			// Knowledge management, the softphone and call forwarding (with its policies) as a licence names them.
			YAFeature[] licensed = { YAFeature.KnowledgeManagement, YAFeature.Softphone, YAFeature.CallForwarding };
			FeatureTable.Entry[] before = System.Array.ConvertAll(licensed, f => App.FeatureTable[(int)f]);
			try
			{
				typeof(LicensingManager).GetMethod("EnableLicensedFeatures", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] {
					System.Array.ConvertAll(licensed, f => (IFeature)new Feature((int)f, f.ToString(), f.ToString(), true, 1)), AppSettingsService.Instance });
				Assert.All(licensed, f => Assert.True(App.FeatureTable[(int)f].Enabled, f.ToString()));
			}
			finally
			{
				for (int i = 0; i < licensed.Length; i++)
					App.FeatureTable[(int)licensed[i]] = before[i];
			}
		}

		[Fact]
		public void UnsignedForeignOrBrokenLicensesAreRefused()
		{
			ILicense withFeatures = YALicenseFactory.CreateDefaultYAClientLicense();
			withFeatures.Features = new IFeature[] { new Feature(1, "YABase", "The assistant") };
			Assert.Equal(LicenseLoader.Result.Invalid, SaveAndLoad(withFeatures));

			ILicense otherUser = new License(new LicenseIdentity("YAClient", "3.0.0", "somebody-else"), null);
			Assert.Equal(LicenseLoader.Result.Invalid, SaveAndLoad(otherUser));

			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "not a license");
				ILicense loaded;
				string error;
				Assert.Equal(LicenseLoader.Result.Corrupted,
					LicenseLoader.LoadLicense(LicenseIdentityFactory.CreateYAClientLicenseIdentity(), file, out loaded, out error, false));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
