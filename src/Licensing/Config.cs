namespace SyriFen.Licensing
{
	/// <summary>
	/// Licensing settings the host program sets before any licence is loaded, saved or checked.
	/// </summary>
	public class Config
	{
		private static byte[] encryptionKey;

		private Config()
		{
		}

		/// <summary>
		/// Key a licence signature is checked with. While it is not set, no signature verifies.
		/// </summary>
		public static byte[] EncryptionKey
		{
			get
			{
				return encryptionKey;
			}
			set
			{
				encryptionKey = value;
			}
		}
	}
}
