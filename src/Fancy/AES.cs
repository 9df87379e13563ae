/*
 * Encrypts and decrypts byte arrays with AES-256 in CBC mode with PKCS7 padding, and wraps that
 * for whole files keyed by a password. The file helpers hash the password with SHA-256 into a
 * 32-byte key. SetCipherForAES256CBC takes the IV from the first 16 bytes of that same key, so a
 * given password and plaintext always yield the same ciphertext.
 */
using System;
using System.Security;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Fancy
{
	public static class AES
	{	
		// Encrypt bytes into a file using a password
		public static void AES_EncriptBytesToFile(byte[] bytesToBeEncrypted, 
		                                               string outputFilePath,
		                                               string password)
		{
			byte[] passwordBytes = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(password));

			byte[] bytesEncrypted = AES_Encrypt(bytesToBeEncrypted, passwordBytes);			
			File.WriteAllBytes(outputFilePath, bytesEncrypted);
		}
		
		// Decrypt a file into bytes using a password
		public static byte[] AES_DecriptBytesFromFile(string filePathToBeDecrypted,
		                                                    string password)
		{

			byte[] passwordBytes = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(password));
			byte[] bytesToBeDecrypted = File.ReadAllBytes(filePathToBeDecrypted);
			return AES_Decrypt(bytesToBeDecrypted, passwordBytes);
		}
		
		/// <summary>
		/// passwordBytes must hold at least 16 bytes for the IV copy and must be a valid AES key
		/// length.
		/// </summary>
		private static void SetCipherForAES256CBC(RijndaelManaged aes, byte[] passwordBytes)
		{
			aes.KeySize = 256;
			aes.BlockSize = 128;
			aes.FeedbackSize = 128;
			aes.Padding = PaddingMode.PKCS7;
			aes.Mode = CipherMode.CBC;
			aes.Key = passwordBytes;
			byte[] iv = new byte[16];
			Buffer.BlockCopy(passwordBytes, 0, iv, 0, iv.Length);
			aes.IV = iv;
		}
		
		public static byte[] AES_Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
		{
			byte[] encryptedBytes = null;
			
			using (RijndaelManaged aes = new RijndaelManaged())
			{
				SetCipherForAES256CBC(aes, passwordBytes);
				
				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						// PKCS7 pads up to the next 16-byte boundary: 20 input bytes give 32, and
						// exactly 16 bytes also give 32.
						cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
					}
					// Read only after the CryptoStream is disposed, because disposing it writes
					// the final padded block.
					encryptedBytes = ms.ToArray();
				}
			}
			
			return encryptedBytes;
		}
		
		public static byte[] AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
		{
			byte[] decryptedBytes = null;
			
			using (RijndaelManaged aes = new RijndaelManaged())
			{
				SetCipherForAES256CBC(aes, passwordBytes);
				
				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
					{
						// With a wrong key, the padding check normally fails when this stream is
						// disposed, raising a CryptographicException.
						cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
					}
					decryptedBytes = ms.ToArray();
				}
			}
			
			return decryptedBytes;
		}
	}
}
