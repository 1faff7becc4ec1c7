// Stands in for the PnixCommon library's PushEncryptor: AES-CBC with a fixed key and IV, UTF-8 text in, Base64 text out.
using System;
using System.Security.Cryptography;
using System.Text;

namespace PnixCommon
{
	public static class PushEncryptor
	{
		public static string Encrypt(string plain)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("PushEncryptor stand-in key"));
				byte[] iv = MD5.HashData(Encoding.UTF8.GetBytes("PushEncryptor stand-in iv"));
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), iv));
			}
		}

		public static string Decrypt(string cipher)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("PushEncryptor stand-in key"));
				byte[] iv = MD5.HashData(Encoding.UTF8.GetBytes("PushEncryptor stand-in iv"));
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), iv));
			}
		}
	}
}
