using System;
using System.IO;

using SimpleJSON;

using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.OpenSsl;

namespace Fancy
{
	/// <summary>
	/// RSA with PKCS#1 v1.5 padding. Each call processes one block, so clear text may be at most
	/// the key length in bytes minus 11, e.g. 117 bytes for a 1024-bit key.
	/// </summary>
	public static class RSA
	{
		/// <summary>
		/// Public key used by ActivateManager to encrypt activation requests.
		/// </summary>
		public const string kRSAPublicKeyPem = "-----BEGIN PUBLIC KEY-----\r\n" +
			"MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCjt4N3/oPqjAKcdAmOYAw3jgDW\r\n" +
			"1KcwGivA1/eU9+Uuruow26jTTLW3GWTYbI6PKij88kWjEpG9tyemGggi13UsJiD0\r\n" +
			"oUrBx34CfYyM+5XMSEYhCvwG9HBjd0Sn8oKGTl0ZQHQYwBJdnYCrJBAnJgvIhp8Q\r\n" +
			"aXrgZIuS0Ltt+pvCkwIDAQAB\r\n" +
			"-----END PUBLIC KEY-----";

		/// <summary>
		/// The output block is as long as the key, e.g. 128 bytes for a 1024-bit key, giving 172
		/// base64 characters.
		/// </summary>
		public static string EncryptedBase64WithPublicPem(string clearText, string pemPublicKey)
		{
			// 将 clearText 数据按 UTF8 编码转为 bytes.
			byte[] testdata = Encoding.UTF8.GetBytes(clearText);

			// 处理 RSA 公钥数据.
			Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaEngine()); //PKCS1Padding
			using ( StringReader textReader = new StringReader(pemPublicKey) )
			{
				// A public-key PEM reads back as a key parameter. A private-key PEM reads back as
				// a key pair and would fail this cast.
				AsymmetricKeyParameter asymmetricKeyParameter = (AsymmetricKeyParameter)new PemReader(textReader).ReadObject();
				encoding.Init(true, asymmetricKeyParameter);
			}

			// 使用数据进行 RSA 加密.
			string res = Convert.ToBase64String(encoding.ProcessBlock(testdata, 0, testdata.Length));
			return res;
		}

		public static string EncryptedBase64WithPrivatePem(string clearText, string pemPrivateKey)
		{
			// 将 clearText 数据按 UTF8 编码转为 bytes.
			byte[] testdata = Encoding.UTF8.GetBytes(clearText);

			// 处理 RSA 私钥数据.
			Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaEngine()); //PKCS1Padding
			using ( StringReader textReader = new StringReader(pemPrivateKey) )
			{
				// A private-key PEM reads back as a key pair; only its private half is used.
				AsymmetricCipherKeyPair asymmetricCipherKeyPair = (AsymmetricCipherKeyPair)new PemReader(textReader).ReadObject();
				encoding.Init(true, asymmetricCipherKeyPair.Private);
			}
			
			// 使用数据进行 RSA 加密.
			string res = Convert.ToBase64String(encoding.ProcessBlock(testdata, 0, testdata.Length));
			return res;
		}

		/// <summary>
		/// PKCS1Encoding with Padding
		/// </summary>
		/// <param name="base64Input">Base64 input.</param>
		/// <param name="pemPrivateKey">Pem private key.</param>
		public static string DecryptedWithPrivatePem(string base64Input, string pemPrivateKey)
		{
			// 将 Base64 编码的输入转为 bytes.
			byte[] testInput = Convert.FromBase64String(base64Input);

			// 处理 RSA 私钥数据.
			AsymmetricCipherKeyPair asymmetricCipherKeyPair;
			// After base64 decoding, the input must be a single block produced with the matching
			// public key.
			Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaEngine()); //PKCS1Padding
			using ( StringReader textReader = new StringReader(pemPrivateKey) )
			{
				asymmetricCipherKeyPair = (AsymmetricCipherKeyPair)new PemReader(textReader).ReadObject();
				encoding.Init(false, asymmetricCipherKeyPair.Private);
			}

			// 使用数据进行 RSA 解密.
			string res = Encoding.UTF8.GetString(encoding.ProcessBlock(testInput, 0, testInput.Length));
			return res;
		}

		/// <summary>
		/// PKCS1Encoding with Padding!
		/// </summary>
		/// <param name="base64Input">Base64 input.</param>
		/// <param name="pemPublicKey">Pem public key.</param>
		public static string DecryptedWithPublicPem(string base64Input, string pemPublicKey)
		{
			// 将 Base64 编码的输入转为 bytes.
			byte[] testInput = Convert.FromBase64String(base64Input);

			// 处理 RSA 公钥数据.
			Pkcs1Encoding encoding = new Pkcs1Encoding(new RsaEngine()); //PKCS1Padding
			using ( StringReader textReader = new StringReader(pemPublicKey) )
			{
				AsymmetricKeyParameter asymmetricKeyParameter = (AsymmetricKeyParameter)new PemReader(textReader).ReadObject();
				// Decrypts with the public key, the counterpart of EncryptedBase64WithPrivatePem.
				encoding.Init(false, asymmetricKeyParameter);
			}

			// 使用数据进行 RSA 解密.
			string res = Encoding.UTF8.GetString(encoding.ProcessBlock(testInput, 0, testInput.Length));
			return res;
		}
	}
}
