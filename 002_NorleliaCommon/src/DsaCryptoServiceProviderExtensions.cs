namespace Norlelia.Common
{
	using System;
	using System.Security.Cryptography;
	using System.Xml;

	#region Class: DsaCryptoServiceProviderExtensions

	/// <summary>
	/// Reads DSA keys from their XML form (&lt;DSAKeyValue&gt; with P, Q, G, Y, J, Seed, PgenCounter
	/// and, for a private key, X), on runtimes whose DSA cannot read XML itself.
	/// </summary>
	internal static class DsaCryptoServiceProviderExtensions
	{

		#region Methods: Private

		private static byte[] GetValue(XmlElement root, string name) {
			XmlElement element = root[name];
			return element == null || string.IsNullOrEmpty(element.InnerText)
				? null
				: Convert.FromBase64String(element.InnerText.Trim());
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Imports the key <paramref name="xmlString"/> into <paramref name="dsa"/>.
		/// </summary>
		/// <exception cref="CryptographicException">The XML is not a DSA key.</exception>
		public static void FromDsaXmlString(this DSA dsa, string xmlString) {
			ValidateUtilities.CheckArgumentNull(dsa, nameof(dsa));
			ValidateUtilities.CheckArgumentNullOrEmpty(xmlString, nameof(xmlString));
			var document = new XmlDocument();
			try {
				document.LoadXml(xmlString);
			} catch (XmlException e) {
				throw new CryptographicException("Invalid DSA key XML", e);
			}
			XmlElement root = document.DocumentElement;
			if (root == null || root.Name != "DSAKeyValue") {
				throw new CryptographicException("Invalid DSA key XML");
			}
			var parameters = new DSAParameters {
				P = GetValue(root, "P"),
				Q = GetValue(root, "Q"),
				G = GetValue(root, "G"),
				Y = GetValue(root, "Y"),
				J = GetValue(root, "J"),
				Seed = GetValue(root, "Seed"),
				X = GetValue(root, "X")
			};
			byte[] counter = GetValue(root, "PgenCounter");
			if (counter != null && parameters.Seed != null) {
				int value = 0;
				foreach (byte b in counter) {
					value = (value << 8) | b;
				}
				parameters.Counter = value;
			} else {
				parameters.Seed = null;
			}
			if (parameters.P == null || parameters.Q == null || parameters.G == null || parameters.Y == null) {
				throw new CryptographicException("Invalid DSA key XML");
			}
			dsa.ImportParameters(parameters);
		}

		#endregion

	}

	#endregion

}
