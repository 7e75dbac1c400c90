namespace Norlelia.Core.Applications.Abstractions.Installation
{
	#region Interface: IFileSystemAppInstaller

	/// <summary>
	/// Installs an application from a package archive that already lies in the package download folder.
	/// </summary>
	public interface IFileSystemAppInstaller
	{
		/// <summary>
		/// Installs the archive <paramref name="zipPackageName"/> as the application <paramref name="name"/>.
		/// </summary>
		bool InstallAppFromFileSystem(string name, string zipPackageName);
	}

	#endregion
}
