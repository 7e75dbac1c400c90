/*
 * Checks four cryptographic helpers: the deterministic password and user state hashes of
 * AuthUtilities, the AES round trip through Base64 text, AES behaviour on altered cipher text, and
 * DSA signing and verifying with keys exported as XML.
 */
namespace Norlelia.Tests.Common
{
	using System;
	using System.Security.Cryptography;
	using Norlelia.Common;
	using Xunit;

	public class CryptoTests
	{
		[Fact]
		public void PasswordAndUserStateHashes() {
			string hash = AuthUtilities.GetPasswordHash("Supervisor");
			Assert.Equal(64, hash.Length);
			Assert.Equal(hash, AuthUtilities.GetPasswordHash("Supervisor"));
			Assert.NotEqual(hash, AuthUtilities.GetPasswordHash("supervisor"));
			var id = Guid.NewGuid();
			// The state hash changes when either boolean flag changes, so both flags take part in
			// it.
			string state = AuthUtilities.GetUserStateHash(id, "Supervisor", hash, true, false);
			Assert.Equal(state, AuthUtilities.GetUserStateHash(id, "Supervisor", hash, true, false));
			Assert.NotEqual(state, AuthUtilities.GetUserStateHash(id, "Supervisor", hash, false, false));
			Assert.NotEqual(state, AuthUtilities.GetUserStateHash(id, "Supervisor", hash, true, true));
		}

		[Fact]
		public void AesDecryptsWhatItEncrypts() {
			var aes = new AESCryptoServiceProvider();
			string cipherText = aes.Encrypt("secret value");
			Assert.NotEqual("secret value", cipherText);
			Assert.Equal("secret value", aes.Decrypt(cipherText));
			byte[] tampered = Convert.FromBase64String(cipherText);
			// Flipping every bit of the last byte alters the final cipher block. Decryption may
			// then throw a CryptographicException or return other text, and the test accepts
			// either.
			tampered[tampered.Length - 1] ^= 0xFF;
			string tamperedText = Convert.ToBase64String(tampered);
			Exception error = Record.Exception(() => Assert.NotEqual("secret value", aes.Decrypt(tamperedText)));
			Assert.True(error == null || error is CryptographicException);
		}

		[Fact]
		public void DsaSignatureVerifiesAndTamperedDataFails() {
			string privateKey;
			string publicKey;
			// ToXmlString(true) exports the private parameters and ToXmlString(false) only the
			// public ones, so signing uses the first and verifying the second.
			using (var keys = new System.Security.Cryptography.DSACryptoServiceProvider(1024)) {
				privateKey = keys.ToXmlString(true);
				publicKey = keys.ToXmlString(false);
			}
			var provider = new CoreDsaCryptoServiceProvider();
			string signature = provider.SignData("licence data", privateKey);
			Assert.True(provider.VerifyData("licence data", signature, publicKey));
			Assert.False(provider.VerifyData("licence data!", signature, publicKey));
			Assert.False(provider.VerifyData("licence data", "not a signature", publicKey));
		}
	}
}
