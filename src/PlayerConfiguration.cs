/*
 * Stores per-product price and unlock flags in PlayerPrefs as Base64 text encrypted with Rijndael
 * in CBC mode. Encryption uses a 32-byte key derived by Rfc2898DeriveBytes from a fixed password
 * and salt, plus a fixed IV. SaveProduct writes both values through Encrypt. The getters call
 * Decrypt only when a stored value is found, and otherwise return their defaults. IsFirstTime
 * keeps a one-shot flag in the same store.
 */
using UnityEngine;
using System.IO;  //includes Path
using System.Security.Cryptography;

public class PlayerConfiguration : MonoBehaviour
{
	private static readonly string PasswordHash = "PASSWORD_PLACEHOLDER";
	private static readonly string SaltKey = "SALT_PLACEHOLDER";
	private static readonly string VIKey = "PLACEHOLDER_IV16";

	public static string Encrypt(string plainText)
	{
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

		// Decrypt derives its key the same way, so the password, the salt and the 32-byte length
		// must match in both methods.
		byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);
		// Zero padding fills out the last 16-byte block, so a 1-byte "1" yields 16 bytes of
		// ciphertext; the IV string must give exactly 16 ASCII bytes.
		var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
		var encryptor = symmetricKey.CreateEncryptor(keyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));

		byte[] cipherTextBytes;

		using (var memoryStream = new MemoryStream())
		{
			using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
			{
				cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
				cryptoStream.FlushFinalBlock();
				// The buffer is read after FlushFinalBlock so that the padded last block is
				// included.
				cipherTextBytes = memoryStream.ToArray();
				cryptoStream.Close();
			}
			memoryStream.Close();
		}
		return System.Convert.ToBase64String(cipherTextBytes);
	}

	public static string Decrypt(string encryptedText)
	{
		byte[] cipherTextBytes = System.Convert.FromBase64String(encryptedText);
		byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);
		var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };
		var decryptor = symmetricKey.CreateDecryptor(keyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));
		var memoryStream = new MemoryStream(cipherTextBytes);
		var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
		byte[] plainTextBytes = new byte[cipherTextBytes.Length];

		int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
		memoryStream.Close();
		cryptoStream.Close();
		// Trimming NULs removes the zero padding, because this cipher is set to strip no padding
		// itself; a plaintext that ends in NUL characters loses those characters too.
		return System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
	}

	public static string GetProductPrice(string sku)
	{
		string price = PlayerPrefs.GetString(sku + "_PRICE", string.Empty);
		if (price != string.Empty)
		{
			return Decrypt(price);
		}
		return string.Empty;
	}

	public static string GetProductAllowed(string sku)
	{
		string defaultAllow = "0";
		string allowed = PlayerPrefs.GetString(sku + "_ALLOWED", defaultAllow);
		// Saved values are always encrypted, so the raw default "0" means the key is absent; a
		// stored value decrypts to "1" or "0".
		if (allowed != defaultAllow)
		{
			return Decrypt(allowed);
		}
		return defaultAllow;
	}

	public static void SaveProduct(string sku, string price, bool allowed)
	{
		PlayerPrefs.SetString(sku + "_PRICE", Encrypt(price));
		string strAllowed = allowed ? "1" : "0";
		PlayerPrefs.SetString(sku + "_ALLOWED", Encrypt(strAllowed));
	}

	public static bool IsFirstTime()
	{
		// The key is written before returning true, so only the first call against a given
		// PlayerPrefs store returns true.
		string isFirstTime = PlayerPrefs.GetString("IsFirstTime", string.Empty);
		if (isFirstTime.Equals(string.Empty))
		{
			PlayerPrefs.SetString("IsFirstTime", "No");
			return true;
		}
		return false;
	}
}
