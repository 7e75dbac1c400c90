namespace Norlelia.Common.ResourceManagers
{
	using System.IO;
	using System.Resources;

	#region Class: FileResourceManagerFactory

	/// <summary>
	/// Creates resource managers over the resource files of a directory: "Name.resources" for the
	/// neutral resources, "Name.culture.resources" (e.g. "Norlelia.Common.en-US.resources") for a culture.
	/// </summary>
	internal static class FileResourceManagerFactory
	{

		#region Methods: Public

		/// <summary>
		/// Returns a manager over the files of <paramref name="managerName"/> in
		/// <paramref name="directory"/>; null when the directory holds none.
		/// </summary>
		public static IResourceManager Create(string directory, string managerName) {
			if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory)) {
				return null;
			}
			if (Directory.GetFiles(directory, managerName + ".*resources").Length == 0) {
				return null;
			}
			ResourceManager resourceManager = ResourceManager.CreateFileBasedResourceManager(managerName, directory, null);
			return new CoreResourceManager(resourceManager);
		}

		#endregion

	}

	#endregion

}
