/*
 * Exercises three file helpers from Norlelia.Common, each in its own test: hiding the directory
 * part of paths inside a message, turning a relative path into an absolute one under a base
 * directory, and choosing a file name that is not yet taken in a directory. Only the last test
 * touches the disk.
 */
namespace Norlelia.Tests.Common
{
	using System;
	using System.IO;
	using Norlelia.Common;
	using Xunit;

	public class FileUtilitiesTests
	{
		[Fact]
		public void SanitizeMessageHidesDirectories() {
			// A Windows path and a Unix path are both cut down to "...\" plus the file name, text
			// after the path is kept as it was, and null comes back as null.
			Assert.Equal(@"Cannot open ...\web.config", FilePathSanitizer.SanitizeMessage(@"Cannot open C:\inetpub\site\web.config"));
			Assert.Equal(@"Cannot open ...\app.log now", FilePathSanitizer.SanitizeMessage("Cannot open /var/log/app.log now"));
			Assert.Null(FilePathSanitizer.SanitizeMessage(null));
		}

		[Fact]
		public void AbsolutePathKeepsTheFirstFolderOfARelativePath() {
			string baseDirectory = Path.Combine(Path.GetTempPath(), "norlelia-base");
			// With or without a leading "./", the path ends up under the base directory with
			// "Resources" as its first folder and platform separators.
			Assert.Equal(Path.Combine(baseDirectory, "Resources", "f.txt"), FileUtilities.MakeAbsolutePath(baseDirectory, "Resources/f.txt"));
			Assert.Equal(Path.Combine(baseDirectory, "Resources", "f.txt"), FileUtilities.MakeAbsolutePath(baseDirectory, "./Resources/f.txt"));
		}

		[Fact]
		public void UniqueFileNameSkipsTakenNames() {
			// The GUID makes the directory new on every run, so no file left by an earlier run can
			// take "a.txt".
			string directory = Path.Combine(Path.GetTempPath(), "norlelia-files-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			Assert.Equal(Path.Combine(directory, "a.txt"), FileUtilities.GetUniqueFileName(directory, "a.txt"));
			File.WriteAllText(Path.Combine(directory, "a.txt"), string.Empty);
			File.WriteAllText(Path.Combine(directory, "a1.txt"), string.Empty);
			// With a.txt and a1.txt taken, the number goes before the extension and counts on to
			// 2.
			Assert.Equal(Path.Combine(directory, "a2.txt"), FileUtilities.GetUniqueFileName(directory, "a.txt"));
		}
	}
}
