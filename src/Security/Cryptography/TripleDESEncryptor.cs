/*
 * Encrypts and decrypts strings with Triple DES as Base64, using either a process-wide default key
 * or a key the caller supplies. A whole key is 32 bytes: ValidateKey checks the length, then
 * GetKeyIVFromWholeKey makes the first 24 bytes the cipher key and the last 8 the IV. The string
 * is written through BinaryFormatter before encryption and read back through a binder that refuses
 * every type lookup. Any failure inside encryption or decryption yields an empty string; only a
 * null content argument throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace SyriFen.Security.Cryptography
{
	/// <summary>
	/// TripleDESEncryptor class is an implementation of TripleDESCryptoServiceProvider wrapper that is easier to use and so forth.
	/// </summary>
	public sealed class TripleDESEncryptor
	{
		/// <summary>
		/// The default key and IV are shared by every caller of the one-argument overloads until
		/// DefaultEncryptionKey is set.
		/// </summary>
		static byte[] key = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
		static byte[] iv = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

		/// <summary>
		/// The default encryption key.
		/// </summary>
		public static byte[] DefaultEncryptionKey
		{
			set
			{
				ValidateKey(value, "DefaultEncryptionKey");
				// Replaces both static arrays, so later one-argument calls use the new key and IV.
				GetKeyIVFromWholeKey(value, out key, out iv);
			}
			get
			{
				// Returns a fresh 32-byte array, key then IV, so changing it does not touch the
				// stored arrays.
				byte[] encryptionKey = new byte[key.Length + iv.Length];
				Array.Copy(key, 0, encryptionKey, 0, key.Length);
				Array.Copy (iv, 0, encryptionKey, key.Length, iv.Length);
				return encryptionKey;
			}
		}
		TripleDESEncryptor(){}

		/// <summary>
		/// Decrypts the passed in string using <see cref="DefaultEncryptionKey"/>
		/// </summary>
		public static string Decrypt(string content)
		{
			return Decrypt(content, key, iv);
		}

		/// <summary>
		/// Decrypts the passed in string using the custom encryption key.
		/// </summary>
		public static string Decrypt(string content, byte[] key)
		{
			ValidateKey(key, "encryptionKey");
			byte[] _key, _iv;
			GetKeyIVFromWholeKey(key, out _key, out _iv);
			return Decrypt(content, _key, _iv);
		}

		/// <summary>
		/// Encrypts the passed in string using <see cref="DefaultEncryptionKey"/>
		/// </summary>
		public static string Encrypt(string content)
		{
			return Encrypt(content, key, iv);
		}

		/// <summary>
		/// Encrypts the passed in string using a custom encryption key.
		/// </summary>
		public static string Encrypt(string content, byte[] key)
		{
			ValidateKey(key, "decryptionKey");
			byte[] _key, _iv;
			GetKeyIVFromWholeKey(key, out _key, out _iv);
			return Encrypt(content, _key, _iv);
		}

		static string Decrypt(string content, byte[] key, byte[] iv)
		{
			if (content == null)
				throw new ArgumentNullException ("content");

			try
			{
				TripleDESCryptoServiceProvider tdes = new	TripleDESCryptoServiceProvider();
				ICryptoTransform desdecrypt = tdes.CreateDecryptor(key, iv);
				byte[] contentBytes = Convert.FromBase64String(content);
				MemoryStream plainMemoryStream = new MemoryStream(contentBytes);
				CryptoStream decryptStream = new CryptoStream(plainMemoryStream, desdecrypt, CryptoStreamMode.Read);
				BinaryFormatter formatter = new BinaryFormatter();
				// only a plain string may be read back; any other type is rejected
				formatter.Binder = new StringOnlyBinder();
				string plainText = formatter.Deserialize(decryptStream) as string;
				// A deserialized value that is not a string yields an empty string instead of
				// null.
				return plainText == null ? String.Empty : plainText;
			}
			catch
			{
				// A wrong key, bad Base64 or a rejected type all end here, so this result looks
				// the same as decrypting an encrypted empty string.
				return String.Empty;
			}
		}

		static string Encrypt(string content, byte[] key, byte[] iv)
		{
			if (content == null)
				throw new ArgumentNullException ("content");

			try
			{
				TripleDESCryptoServiceProvider tdes = new	TripleDESCryptoServiceProvider();
				ICryptoTransform desencrypt = tdes.CreateEncryptor(key, iv);
				MemoryStream memory = new MemoryStream(8192);
				CryptoStream encStream = new CryptoStream(memory, desencrypt, CryptoStreamMode.Write);
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(encStream, content);
				// Writes the padded last block before the stream is closed and its bytes are read.
				encStream.FlushFinalBlock();
				encStream.Close();
				memory.Close();
				// MemoryStream.ToArray still returns the written bytes after Close.
				byte[] encryptedBytes = memory.ToArray();
				string encryptedContent = Convert.ToBase64String(encryptedBytes);
				return encryptedContent;
			}
			catch
			{
				return String.Empty;
			}
		}

		static void ValidateKey(byte[] key, string argumentName)
		{
			if (key == null)
				throw new ArgumentNullException(argumentName);

			// Exactly 32 bytes are required: 24 for the key plus 8 for the IV.
			if (key.Length != 32)
				throw new ArgumentException(ResourceHelper.GetString("ArgumentException.EncryptionKeyLengthMissmatch"), argumentName);
		}

		static void GetKeyIVFromWholeKey(byte[] wholeKey, out byte[] key, out byte[] iv)
		{
			key = new byte[24];
			iv = new byte[8];
			Array.Copy(wholeKey, 0, key, 0, 24);
			Array.Copy(wholeKey, 24, iv, 0, 8);
		}

		sealed class StringOnlyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// Every type lookup throws, so only content that the formatter reads without
				// consulting the binder can deserialize; Decrypt catches the exception.
				throw new SerializationException(typeName);
			}
		}
	}
}
