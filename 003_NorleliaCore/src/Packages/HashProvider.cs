/*
 * Computes lowercase hex MD5 hashes of a folder tree, a single file or a byte array, returning an
 * empty string when there is nothing to hash. Folder hashing lists files through the injected
 * directory abstraction but reads their bytes directly from disk.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.IO;

	internal class HashProvider: IHashProvider
	{
		private readonly IDirectory _directoryWrapper;

		public HashProvider(IDirectory directoryWrapper) {
			ValidateUtilities.CheckDependencyNull(directoryWrapper, "directoryWrapper");
			_directoryWrapper = directoryWrapper;
		}

		private static string GetHashString(byte[] bytes) {
			// Example: bytes 0xAB, 0x01 give "AB-01", then "ab01".
			return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLower();
		}

		public string GetMD5HashByFolder(string path, bool readSubDirectories = false) {
			SearchOption fileSelectionOption = readSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			string[] filePathes = _directoryWrapper.GetFiles(path, "*.*",  fileSelectionOption)
				   .OrderBy(filePath => filePath).ToArray();
			int filesCount = filePathes.Length;
			if (filesCount == 0) {
				return string.Empty;
			}
			using (MD5 md5Provider = MD5.Create()) {
				int lastFileIndex = filesCount - 1;
				for (int index = 0; index < filesCount; index++) {
					string fullFilePath = filePathes[index];
					// Strips the root and its separator, so "C:\pkg\a\b.cs" under "C:\pkg" becomes
					// "a\b.cs"; hashing this relative path makes renaming or moving a file change
					// the result.
					string filePath = fullFilePath.Substring(path.Length + 1);
					byte[] pathBytes = Encoding.UTF8.GetBytes(filePath);
					md5Provider.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);
					byte[] contentBytes = File.ReadAllBytes(fullFilePath);
					// The last file's content closes the hash; every earlier block only feeds it.
					if (index == lastFileIndex) {
						md5Provider.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
					} else {
						md5Provider.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
					}
				}
				return GetHashString(md5Provider.Hash);
			}
		}

		public string GetMD5HashByFile(string path) {
			if (!File.Exists(path)) {
				return string.Empty;
			}
			using (MD5 md5Provider = MD5.Create()) {
				byte[] fileBytes = File.ReadAllBytes(path);
				md5Provider.TransformFinalBlock(fileBytes, 0, fileBytes.Length);
				return GetHashString(md5Provider.Hash);
			}
		}

		public string GetMD5HashByByteArray(byte[] contentBytes) {
			// Null or empty input yields an empty string, not the MD5 of zero bytes.
			if (contentBytes.IsNullOrEmpty()) {
				return string.Empty;
			}
			using (MD5 md5Provider = MD5.Create()) {
				md5Provider.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
				return GetHashString(md5Provider.Hash);
			}
		}
	}
}
