/*
 * Encrypt and Decrypt are inverses over one fixed key: each Encrypt draws a new IV, so the same
 * text gives different output each time, and Decrypt reads that IV back from the front of the
 * data.
 */
using System;
using System.Security.Cryptography;
using System.Text;

// Save-data format: Base64 of a random 16-byte IV followed by the AES-CBC cipher text of the UTF-8 string.
public static class StringEncryptor
{
	/// <summary>
	/// Encrypt and Decrypt must share these bytes; changing them leaves earlier saves unreadable.
	/// </summary>
	static readonly byte[] key = Encoding.UTF8.GetBytes("mechSaveData#Key-2017/0123456789");

	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] plain = Encoding.UTF8.GetBytes(text);
			byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			byte[] data = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(data, 0);
			cipher.CopyTo(data, aes.IV.Length);
			return Convert.ToBase64String(data);
		}
	}

	public static string Decrypt(string text)
	{
		byte[] data = Convert.FromBase64String(text);
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] iv = new byte[16];
			// Text that decodes to fewer than 16 bytes makes Array.Copy throw here.
			Array.Copy(data, iv, iv.Length);
			aes.IV = iv;
			byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
