/*
 * Produces random strings in two ways. One takes a BCrypt-generated salt, turns every '/' into 'a'
 * and drops a fixed-length prefix. The other builds a string of the requested length, drawing each
 * character from a 62-character alphanumeric set with a cryptographic generator.
 */
using System;
using System.Security.Cryptography;

namespace Norlelia.Common
{
	#region Class CryptoUtilities

	internal static class CryptoUtilities
	{
		#region Constants: Private

		private const int SaltLength = 7;

		#endregion

		#region Methods: Private

		private static string ReplaceInappropriateCharacter(string randomString)
		{
			return randomString.Replace('/', 'a');
		}

		#endregion

		#region Methods: Internal

		internal static string GetRandomString()
		{
			string randomString = BCrypt.Net.BCrypt.GenerateSalt();
			randomString = ReplaceInappropriateCharacter(randomString);
			// Keeps everything after the first SaltLength characters of the modified salt.
			return randomString.Substring(SaltLength, randomString.Length - SaltLength);
		}

		internal static string GetRandomString(int length)
		{
			RandomNumberGenerator rng = RandomNumberGenerator.Create();
			char[] resultArray = new char[length];
			string characterString = "ABCEDFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";
			for (int i = 0; i < length; i++) {
				byte[] byteArray = new byte[4];
				rng.GetBytes(byteArray);
				uint randomValue = BitConverter.ToUInt32(byteArray, 0);
				// Each character uses four fresh random bytes read as a uint, reduced modulo 62 to
				// an index; for example a value of 100 gives 100 % 62 = 38, which selects 'm'.
				resultArray[i] = characterString[(int)(randomValue % (uint)characterString.Length)];
			}
			return new string(resultArray);
		}

		#endregion

	}

	#endregion
}
