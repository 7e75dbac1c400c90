namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using Norlelia.Common;

	#region Class: PackageContentDownloader

	/// <summary>
	/// Writes the assemblies and sources of packages from a content provider into a folder:
	/// &lt;folder&gt;/&lt;package&gt;/&lt;file&gt;.
	/// </summary>
	internal class PackageContentDownloader : IPackageContentDownloader
	{

		#region Constants: Private

		private const string SourceFileExtension = ".cs";
		private const string AssemblyFileExtension = ".dll";

		#endregion

		#region Fields: Private

		private readonly IPackageContentProvider _contentProvider;

		#endregion

		#region Constructors: Public

		public PackageContentDownloader(IPackageContentProvider contentProvider) {
			ValidateUtilities.CheckArgumentNull(contentProvider, "contentProvider");
			_contentProvider = contentProvider;
		}

		#endregion

		#region Events

		public event EventHandler<ItemDownloadedEventArgs> ItemDownloaded;

		public event EventHandler<BeforeItemDownloadEventArgs> BeforeItemDownload;

		#endregion

		#region Methods: Private

		private static string GetPackageDirectory(Package package, string downloadPath) {
			string directoryPath = Path.Combine(downloadPath, package.Name);
			Directory.CreateDirectory(directoryPath);
			return directoryPath;
		}

		private bool GetIsDownloadCanceled(string sourceName) {
			var args = new BeforeItemDownloadEventArgs { SourceName = sourceName };
			BeforeItemDownload?.Invoke(this, args);
			return args.Cancel;
		}

		private void OnItemDownloaded(string filePath, PackageContentItemType itemType) {
			ItemDownloaded?.Invoke(this, new ItemDownloadedEventArgs { DownloadedItemPath = filePath, ItemType = itemType });
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes the reference assemblies of the package; returns the paths of the files written.
		/// </summary>
		public IEnumerable<string> DownloadAssemblies(Package package, string downloadPath) {
			var result = new List<string>();
			foreach (AssemblyDescriptor assembly in package.ReferenceAssemblies) {
				using (Stream content = _contentProvider.GetReferenceAssembly(package, assembly)) {
					if (content == null || GetIsDownloadCanceled(assembly.Name)) {
						continue;
					}
					string filePath = Path.Combine(GetPackageDirectory(package, downloadPath),
						assembly.Name + AssemblyFileExtension);
					using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
						content.CopyTo(fileStream);
					}
					result.Add(filePath);
					OnItemDownloaded(filePath, PackageContentItemType.Assembly);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the sources of the package; returns the paths of the files written.
		/// </summary>
		public IEnumerable<string> DownloadSources(Package package, string downloadPath) {
			var result = new List<string>();
			foreach (KeyValuePair<string, string> source in _contentProvider.GetSchemasSources(package)) {
				string filePath = DownloadSource(package, downloadPath, source.Key, source.Value);
				if (filePath != null) {
					result.Add(filePath);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes one source of the package (a name without extension is a C# source); returns the
		/// path of the file, or null when a handler cancelled it.
		/// </summary>
		public string DownloadSource(Package package, string downloadPath, string sourceName, string sourceContent) {
			if (GetIsDownloadCanceled(sourceName)) {
				return null;
			}
			string fileName = Path.HasExtension(sourceName) ? sourceName : sourceName + SourceFileExtension;
			string filePath = Path.Combine(GetPackageDirectory(package, downloadPath), fileName);
			File.WriteAllText(filePath, sourceContent ?? string.Empty);
			OnItemDownloaded(filePath, PackageContentItemType.Source);
			return filePath;
		}

		#endregion

	}

	#endregion
}
