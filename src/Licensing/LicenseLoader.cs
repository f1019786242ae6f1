using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyriFen.Licensing
{
	/// <summary>
	/// Reads, writes and checks licence files. A licence counts only when its signature was made
	/// with Config.EncryptionKey, it is for this product, version, user and machine, and it has
	/// not expired. An unsigned licence without features is a demonstration licence.
	/// </summary>
	public class LicenseLoader
	{
		public enum Result
		{
			OK,
			Valid,
			Corrupted,
			IOError,
			FilePermissions,
			Expired,
			Invalid,
			CommunityExpiration,
			Demonstration
		}

		private LicenseLoader()
		{
		}

		/// <summary>
		/// Loads the licence file at path for the given identity. The licence read is handed back
		/// for every result after the file could be parsed, else it is null.
		/// </summary>
		public static Result LoadLicense(ILicenseIdentity licenseIdentity, string path, out ILicense license, out string errorMessage, bool ignoreExpiry)
		{
			license = null;
			errorMessage = "";

			string text;
			try
			{
				text = File.ReadAllText(path, Encoding.UTF8);
			}
			catch (UnauthorizedAccessException e)
			{
				errorMessage = e.Message;
				return Result.FilePermissions;
			}
			catch (IOException e)
			{
				errorMessage = e.Message;
				return Result.IOError;
			}

			License loaded;
			try
			{
				loaded = new License(text);
			}
			catch (Exception e)
			{
				errorMessage = e.Message;
				return Result.Corrupted;
			}

			license = loaded;

			if ((loaded.ProductId != licenseIdentity.ProductId) ||
				(loaded.ProductVersion != licenseIdentity.ProductVersion) ||
				(string.Compare(loaded.UserId, licenseIdentity.UserId, true) != 0))
			{
				errorMessage = "The license is for " + loaded.ProductId + " " + loaded.ProductVersion + ", user " + loaded.UserId + ".";
				return Result.Invalid;
			}

			if ((loaded.Signature.Length == 0) && (loaded.Features.Length == 0))
				return Result.Demonstration;

			Result result = Check(loaded, ignoreExpiry, out errorMessage);
			return (result == Result.Valid) ? Result.OK : result;
		}

		/// <summary>
		/// Writes the licence to path in its text form, replacing the file.
		/// </summary>
		public static Result SaveLicense(string path, ILicense license, out string errorMessage)
		{
			errorMessage = "";

			License toSave = license as License;
			if (toSave == null)
			{
				errorMessage = "The license cannot be written.";
				return Result.Corrupted;
			}

			try
			{
				File.WriteAllText(path, toSave.ToText(), Encoding.UTF8);
			}
			catch (UnauthorizedAccessException e)
			{
				errorMessage = e.Message;
				return Result.FilePermissions;
			}
			catch (IOException e)
			{
				errorMessage = e.Message;
				return Result.IOError;
			}

			return Result.OK;
		}

		/// <summary>
		/// Valid when the signature, the machine and the expiry date hold.
		/// </summary>
		public static Result CheckValidity(ILicense license)
		{
			string errorMessage;
			return Check(license, false, out errorMessage);
		}

		private static Result Check(ILicense license, bool ignoreExpiry, out string errorMessage)
		{
			errorMessage = "";

			License checkedLicense = license as License;
			if (checkedLicense == null)
			{
				errorMessage = "The license cannot be read.";
				return Result.Corrupted;
			}

			if (!IsSigned(checkedLicense))
			{
				errorMessage = "The license signature does not match.";
				return Result.Invalid;
			}

			if ((checkedLicense.MachineIdentity != null) && !IsThisMachine(checkedLicense.MachineIdentity))
			{
				errorMessage = "The license is for another machine.";
				return Result.Invalid;
			}

			if (!ignoreExpiry && (checkedLicense.ExpiryDate < DateTime.Now))
			{
				errorMessage = "The license expired on " + checkedLicense.ExpiryDate + ".";
				return Result.Expired;
			}

			return Result.Valid;
		}

		private static bool IsSigned(License license)
		{
			byte[] key = Config.EncryptionKey;
			if ((key == null) || (key.Length == 0) || (license.Signature.Length == 0))
				return false;

			byte[] expected;
			using (HMACSHA256 hmac = new HMACSHA256(key))
			{
				expected = hmac.ComputeHash(Encoding.UTF8.GetBytes(license.SignedText));
			}

			if (expected.Length != license.Signature.Length)
				return false;

			int diff = 0;
			for (int i = 0; i < expected.Length; i++)
				diff |= expected[i] ^ license.Signature[i];
			return diff == 0;
		}

		/// <summary>
		/// Each part of the machine identity that is set must match this machine; a part that
		/// cannot be read does not match.
		/// </summary>
		private static bool IsThisMachine(IMachineIdentity machine)
		{
			try
			{
				if ((machine.MACAddress.Length > 0) && (string.Compare(machine.MACAddress, MachineInfo.GetMACAddress(), true) != 0))
					return false;
				if ((machine.HDDSerial.Length > 0) && (string.Compare(machine.HDDSerial, MachineInfo.GetSystemVolumeSerial(), true) != 0))
					return false;
				if ((machine.CPUId.Length > 0) && (string.Compare(machine.CPUId, MachineInfo.GetCPUId(), true) != 0))
					return false;
			}
			catch
			{
				return false;
			}

			return true;
		}
	}
}
