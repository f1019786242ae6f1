using SyriFen.Licensing;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Summary description for YALicensingTools.
	/// </summary>
	public class YALicensingTools
	{
		/// <summary>
		/// Returns the given featureEnum as an IFeature
		/// </summary>
		/// <param name="featureEnum"></param>
		/// <returns>The IFeature represented by the given enum value</returns>
		public static IFeature EnumToFeature( YAFeature featureEnum )
		{
			// This is a linear search over the fixed table. It returns null when the enum value
			// has no entry, so callers must check the result.
			foreach( IFeature feat in features )
			{
				if( (YAFeature)feat.ID == featureEnum )
					return feat;
			}

			return null;
		}
		#region Private members
		/// <summary>
		/// Each feature ID is the enum's integer value, which EnumToFeature casts back to YAFeature
		/// when matching.
		/// </summary>
		private static readonly IFeature[] features = new IFeature[] { new Feature( (int)YAFeature.YABase, YAFeature.YABase.ToString(), "YA base functionality" ),
																 new Feature( (int)YAFeature.Softphone, YAFeature.Softphone.ToString(), "YA Softphone" ),
																 new Feature( (int)YAFeature.Chat, YAFeature.Chat.ToString(), "YA Corporate Chat" ),
																 new Feature( (int)YAFeature.MSN, YAFeature.Chat.ToString(), "Windows Messenger" ) };
		#endregion
	}

}
