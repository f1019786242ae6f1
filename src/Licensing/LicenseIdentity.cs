using System;
using System.Security.Cryptography;
using System.Text;

namespace SyriFen.Licensing
{
	/// <summary>
	/// Names the licence a program asks for: product, version and user.
	/// </summary>
	[Serializable]
	public class LicenseIdentity : ILicenseIdentity
	{
		private string productId;
		private string productVersion;
		private string userId;

		public LicenseIdentity(string productId, string productVersion, string userId)
		{
			this.productId = (productId == null) ? "" : productId;
			this.productVersion = (productVersion == null) ? "" : productVersion;
			this.userId = (userId == null) ? "" : userId;
		}

		#region ILicenseIdentity Members
		public string ProductId
		{
			get
			{
				return productId;
			}
		}

		public string ProductVersion
		{
			get
			{
				return productVersion;
			}
		}

		public string UserId
		{
			get
			{
				return userId;
			}
		}

		/// <summary>
		/// Hex SHA-1 of product, version and user, the same for equal identities.
		/// </summary>
		public string HashCode
		{
			get
			{
				byte[] hash;
				using (SHA1 sha = SHA1.Create())
				{
					hash = sha.ComputeHash(Encoding.UTF8.GetBytes(productId + "\n" + productVersion + "\n" + userId));
				}

				StringBuilder sb = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}
		#endregion
	}
}
