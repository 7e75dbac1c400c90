/*
 * Encrypts a string with AES into Base64 text and decrypts it back, using one fixed key and IV
 * held in static byte arrays that both methods share. Decrypt only recovers text produced by
 * Encrypt with the same arrays. Because the IV never changes, the same plaintext always yields the
 * same ciphertext.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Norlelia.Common {

	internal class AESCryptoServiceProvider
	{
		internal static readonly byte[] DefaultAesKey = Encoding.UTF8.GetBytes("REPLACE_WITH_AES_KEY_24B");
		internal static readonly byte[] DefaultAesInitializationVector = Encoding.UTF8.GetBytes("REPLACE_WITH_IV_");

		internal string Encrypt(string plainText) {
			using (var aes = Aes.Create()) {
				aes.Key = DefaultAesKey;
				aes.IV = DefaultAesInitializationVector;
				using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV)) {
					using (var ms = new MemoryStream()) {
						using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write)) {
							using (var sw = new StreamWriter(cs)) {
								sw.Write(plainText);
							}
						}
						// ToArray runs after the writer and crypto stream are disposed, because
						// disposing them flushes the final padded block; reading the buffer
						// earlier would drop that block.
						return System.Convert.ToBase64String(ms.ToArray());
					}
				}
			}
		}

		internal string Decrypt(string cipherText) {
			using (var aes = Aes.Create()) {
				aes.Key = DefaultAesKey;
				aes.IV = DefaultAesInitializationVector;
				using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV)) {
					using (var ms = new MemoryStream(System.Convert.FromBase64String(cipherText))) {
						using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read)) {
							using (var sr = new StreamReader(cs)) {
								return sr.ReadToEnd();
							}
						}
					}
				}
			}
		}
	}
}
