/*
 * Writes a stream to a file path, either saving it or appending to it.
 */
using System.IO;

namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	internal interface IStreamToFileSaver
	{
		void Save(Stream stream, string filePath);
		void Append(Stream stream, string filePath);
	}
}
