/*
 * Disposable contract for encrypting text and decrypting it back to a string.
 */
using System;

namespace Norlelia.Common
{
	public interface ILegacyCryptoProvider : IDisposable
	{
		string Encrypt(string text);

		string Decrypt(string cypherText);
	}
}
