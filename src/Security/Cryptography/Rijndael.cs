/*
 * Encrypts and decrypts text with Rijndael in CBC mode, producing and accepting Base64. Both
 * methods derive the key the same way: PasswordDeriveBytes is fed the pass phrase, ASCII salt,
 * hash name and iteration count, and the first keySize/8 bytes are taken. The ASCII init vector is
 * used as the IV, so a ciphertext decrypts only when every one of these parameters matches the
 * ones used to encrypt it. The class holds no state, and each call builds its own cipher and
 * streams.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace SyriFen.Security.Cryptography
{
  /// <summary>
  /// Rijndael class is an implementation of RijndaelManaged wrapper that is easier to use and so forth.
  /// </summary>
  /// <remarks>
  /// The sample enables plain text to be encrypted into a base64 string,
  /// as well as decrypting a base64 string back into plain text.
  /// 
  /// The key can be any chosen password and can be any length, with a larger key taking longer to process,
  /// so shorter keys may be ideal for smaller devices. It is recommended that the password have mixed characters
  /// and other obscuring features to defend against dictionary attacks.
  /// </remarks>
  public sealed class Rijndael
  {
    // prevent any instances of this class
    Rijndael() {}

    /// <summary>
    /// Encrypt a string using Rijndael.
    /// </summary>
    /// <param name="plaintext">string to be encrypted. The input and output strings are encoded as UTF8.</param>
    /// <param name="passPhrase">password</param>
    /// <param name="saltValue">salt</param>
    /// <param name="hashAlgorithm">format,
    /// e.g. SHA1</param>
    /// <param name="passwordIterations">iterations</param>
    /// <param name="initVector">16 ASCII characters in length</param>
    /// <param name="keySize">length of the key, e.g. 192, 128.</param>
    /// <returns>a Base64 string of the encrypted data</returns>
    public static string Encrypt(string plaintext, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
      // convert strings into byte arrays
      byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
      // Salt and IV go through ASCII, where each non-ASCII character becomes '?', while the
      // plaintext uses UTF-8 so any character round-trips.
      byte[] saltValueBytes  = Encoding.ASCII.GetBytes(saltValue);
      byte[] plainTextBytes  = Encoding.UTF8.GetBytes(plaintext);

      // Create a password, from which the key will be derived.
      PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
		
      // Use the password to generate pseudo-random bytes for the encryption key.
      byte[] keyBytes = password.GetBytes(keySize/8);
 
      // Create a symmetric encryptor from the key and initialization vector.
      RijndaelManaged symmetricKey = new RijndaelManaged();
      // CBC chains every block to the previous one, starting from the IV, so the IV must match the
      // block size: 16 bytes for the default 128-bit block, hence 16 ASCII characters.
      symmetricKey.Mode = CipherMode.CBC;

      // keySize is in bits and GetBytes takes bytes, so 192 gives 24 key bytes and 128 gives 16.
      // The result must be a length Rijndael accepts (16, 24 or 32 bytes), or CreateEncryptor
      // throws.
      ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

      // Create a stream to memory to write the data.
      MemoryStream memoryStream = new MemoryStream();

      // Create a CryptoStream, through which all of the data will be processed, and then write the data.
      CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
      // FlushFinalBlock pads and writes the last partial block; without it ToArray would miss that
      // block. For example, 20 UTF-8 bytes become 32 cipher bytes under the default PKCS7 padding.
      cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
	    cryptoStream.FlushFinalBlock();

      // Get the array.
      byte[] cipherTextBytes = memoryStream.ToArray();

      // Close both streams
      memoryStream.Close();
      cryptoStream.Close();

      // Convert to base64
      string cipherText = Convert.ToBase64String(cipherTextBytes);

      // Base64 grows the length by about 4/3, so 32 cipher bytes give a 44-character string.
      return cipherText;
  }

    /// <summary>
    /// decrypt a string using Rijndael.
    /// </summary>
    /// <param name="cipherText">string to be decrypted, encoded as base64</param>
    /// <param name="passPhrase">password</param>
    /// <param name="saltValue">salt</param>
    /// <param name="hashAlgorithm">format,
    /// e.g. SHA1</param>
    /// <param name="passwordIterations">iterations</param>
    /// <param name="initVector">16 ASCII characters in length</param>
    /// <param name="keySize">length of the key, e.g. 192, 128.</param>
    /// <returns>plaintext string</returns>
    public static string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
    {
      // convert strings into byte arrays
      byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
      byte[] saltValueBytes  = Encoding.ASCII.GetBytes(saltValue);
      // Malformed Base64 makes FromBase64String throw FormatException, and nothing here catches
      // it, so the caller receives it.
      byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

      // Create a password, from which the key will be derived.
      PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
		
      // Use the password to generate pseudo-random bytes for the encryption key.
      byte[] keyBytes = password.GetBytes(keySize/8);
 
      // Create a symmetric encryptor from the key and initialization vector.
      RijndaelManaged symmetricKey = new RijndaelManaged();
      // Decryption must repeat Encrypt's mode, key derivation and IV exactly, or the final block's
      // padding will not match.
      symmetricKey.Mode = CipherMode.CBC;

      ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

      // Create a stream to memory to write the data.
      MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

      // Create a CryptoStream, through which all of the data will be processed.
      CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

      // Create a holding spot for decrypted data, which should not be longer than the ciphertext data.
      byte[] plainTextBytes = new byte[cipherTextBytes.Length];

      // Start decrypting data.
      int resultSize = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

      // Close the streams.
      memoryStream.Close();
      cryptoStream.Close();

      // Create a byte array that is exactly the length of decoded data.
      byte[] decryptedBytes = new byte[resultSize];
      // resultSize counts only the bytes produced after padding is stripped. For example, 32
      // cipher bytes holding 20 plaintext bytes give resultSize 20, so just those 20 are copied.
      Array.Copy(plainTextBytes, decryptedBytes, resultSize);
	
      // convert to string for our return value
	  string plainText = Encoding.UTF8.GetString(decryptedBytes);

      // UTF-8 decoding mirrors the encoding used in Encrypt, so the original text comes back.
      return plainText;
    }
  }
}
