/*
 * Hands out file-system wrappers; only the two info wrappers are created for a given path.
 */
namespace Norlelia.Common.IO
{
	using Norlelia.IO;

	internal interface IIOFactory
	{
		IDirectory GetDirectoryWrapper();
		IFile GetFileWrapper();

		IDirectoryInfo GetDirectoryInfoWrapper(string path);
		IFileInfo GetFileInfoWrapper(string path);

		IFileStream GetFileStreamWrapper();
	}
}
