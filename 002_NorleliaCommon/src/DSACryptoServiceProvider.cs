namespace Norlelia.Common
{
	using System;
	using System.Security.Cryptography;
	using System.Text;

	#region Class: DSACryptoServiceProvider

	/// <summary>
	/// Base of the providers that sign strings with a private key and verify the signatures with the
	/// public key; keys are given in XML, signatures in base64.
	/// </summary>
	public abstract class DSACryptoServiceProvider
	{

		#region Properties: Public

		/// <summary>
		/// Name of the key container.
		/// </summary>
		public string KeyContainerName { get; set; }

		/// <summary>
		/// Key size, in bits.
		/// </summary>
		public int KeySize { get; set; }

		#endregion

		#region Methods: Private

		private static byte[] GetHash(string data) {
			using (SHA1 sha = SHA1.Create()) {
				return sha.ComputeHash(Encoding.UTF8.GetBytes(data ?? string.Empty));
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Signs the SHA-1 hash of the UTF-8 bytes of <paramref name="data"/> and returns the
		/// signature in base64.
		/// </summary>
		protected string ConvertToBase64String(string data, AsymmetricSignatureFormatter formatter) {
			ValidateUtilities.CheckArgumentNull(formatter, nameof(formatter));
			formatter.SetHashAlgorithm("SHA1");
			return Convert.ToBase64String(formatter.CreateSignature(GetHash(data)));
		}

		/// <summary>
		/// Returns true when <paramref name="signedData"/> (base64) is a signature of
		/// <paramref name="data"/>; false when it is not, or is not base64.
		/// </summary>
		protected bool VerifySignature(string data, string signedData, AsymmetricSignatureDeformatter deformatter) {
			ValidateUtilities.CheckArgumentNull(deformatter, nameof(deformatter));
			if (string.IsNullOrEmpty(signedData)) {
				return false;
			}
			byte[] signature;
			try {
				signature = Convert.FromBase64String(signedData);
			} catch (FormatException) {
				return false;
			}
			deformatter.SetHashAlgorithm("SHA1");
			try {
				return deformatter.VerifySignature(GetHash(data), signature);
			} catch (CryptographicException) {
				return false;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Signs <paramref name="data"/> with <paramref name="privateKey"/> (XML).
		/// </summary>
		/// <returns>The signature in base64.</returns>
		public abstract string SignData(string data, string privateKey);

		/// <summary>
		/// Checks that <paramref name="signedData"/> is a signature of <paramref name="data"/> made
		/// with the private key of <paramref name="publicKey"/> (XML).
		/// </summary>
		public abstract bool VerifyData(string data, string signedData, string publicKey);

		#endregion

	}

	#endregion

}
