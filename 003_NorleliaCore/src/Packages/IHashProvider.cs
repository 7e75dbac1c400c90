/*
 * Returns hash strings for a folder, a file or a byte array; a folder's subfolders are read only
 * when asked, which is false by default.
 */
using System.Security.Cryptography;
namespace Norlelia.Core.Packages
{
	internal interface IHashProvider
	{
		string GetMD5HashByFolder(string path, bool readSubDirectories = false);
		string GetMD5HashByFile(string path);
		string GetMD5HashByByteArray(byte[] contentBytes);
	}
}
