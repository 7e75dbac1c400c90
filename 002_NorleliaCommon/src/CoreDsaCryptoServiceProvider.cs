#region Directives

using System.Security.Cryptography;

#endregion

namespace Norlelia.Common {
	#region Class: CoreDsaCryptoServiceProvider

	/// <summary>
	/// Класс реализует алгоритм цифровой подписи DSA (Digital Signature Algorithm).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class CoreDsaCryptoServiceProvider : DSACryptoServiceProvider {

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="CoreDsaCryptoServiceProvider "/>.
		/// </summary>
		public CoreDsaCryptoServiceProvider() {
			// These settings only feed KeySize into the per-call DSA instances below.
			KeyContainerName = "Norlelia DSA Key Container";
			KeySize = 1024;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Подписывает строку данных с помощью указанного секретного ключа.
		/// </summary>
		/// <param name="data">Подписываемая строка.</param>
		/// <param name="privateKey">Секретный ключ в формате XML.</param>
		/// <returns>Подписанная строка данных в формате base64.</returns>
		public override string SignData(string data, string privateKey) {
			// A new DSA instance is created per call and disposed afterwards, so the key passed in
			// is never kept on this object.
			using (DSA dsa = DSA.Create()) {
				dsa.KeySize = KeySize;
				// The XML key must contain the private parameters or signing fails.
				DsaCryptoServiceProviderExtensions.FromDsaXmlString(dsa, privateKey);
				var dsaFormatter = new DSASignatureFormatter(dsa);
				return ConvertToBase64String(data, dsaFormatter);
			}
		}

		/// <summary>
		/// Проверяет соответствие строки данных и цифровой подписи с помощью открытого ключа.
		/// </summary>
		/// <param name="data">Строка данных.</param>
		/// <param name="signedData">Цифровая подпись в формате base64.</param>
		/// <param name="publicKey">Открытый ключ.</param>
		/// <returns>True - если проверка прошла успешно, false - если нет.</returns>
		public override bool VerifyData(string data, string signedData, string publicKey) {
			using (DSA dsa = DSA.Create()) {
				dsa.KeySize = KeySize;
				// The public key replaces whatever key dsa held, so verification uses only
				// publicKey.
				DsaCryptoServiceProviderExtensions.FromDsaXmlString(dsa, publicKey);
				var dsaDeformatter = new DSASignatureDeformatter(dsa);
				return VerifySignature(data, signedData, dsaDeformatter);
			}
		}

		#endregion

	}

	#endregion

}
