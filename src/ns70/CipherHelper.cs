using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ns70
{
	/// <summary>
	/// DES (CBC, PKCS7) with the caller's key and IV; cipher text as Base64, plain text as UTF-8.
	/// </summary>
	public static class CipherHelper
	{
		public static string DESEncrypt(string plainText, byte[] key, byte[] iv)
		{
			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			using (MemoryStream stream = new MemoryStream())
			{
				using (CryptoStream crypto = new CryptoStream(stream, des.CreateEncryptor(key, iv), CryptoStreamMode.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(plainText);
					crypto.Write(data, 0, data.Length);
				}
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		/// <summary>
		/// throwOnError false: a text that does not decrypt gives null.
		/// </summary>
		public static string DESDecrypt(string cipherText, byte[] key, byte[] iv, bool throwOnError)
		{
			try
			{
				using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
				using (MemoryStream stream = new MemoryStream())
				{
					using (CryptoStream crypto = new CryptoStream(stream, des.CreateDecryptor(key, iv), CryptoStreamMode.Write))
					{
						byte[] data = Convert.FromBase64String(cipherText);
						crypto.Write(data, 0, data.Length);
					}
					return Encoding.UTF8.GetString(stream.ToArray());
				}
			}
			catch
			{
				if (throwOnError)
				{
					throw;
				}
				return null;
			}
		}
	}
}
