namespace Norlelia.Core
{

	#region Imports

	using System;
    using Norlelia.Common;
    using IO;
    using DesignMode;
    using Packages;

	#endregion

	/// <summary>
	/// Provides functionality for saving schema resources.
	/// </summary>
	internal class SchemaResourceSaver
	{

        #region Constructors: Public

        /// <summary>
        /// Creates a new instance of <see cref="SchemaResourceSaver"/>.
        /// </summary>
        /// <param name="workspaceUtilities">Util for getting workspace information.</param>
        /// <param name="directory">Directory, containing files, that require deleting.</param>
        public SchemaResourceSaver(WorkspaceUtilities workspaceUtilities, IDirectory directory)
        {
            ValidateUtilities.CheckArgumentNull(workspaceUtilities, "workspaceUtilities");
            ValidateUtilities.CheckArgumentNull(directory, "directory");

            _workspaceUtilities = workspaceUtilities;
            _directory = directory;
        }

        #endregion

        #region Fields: Private

        private readonly WorkspaceUtilities _workspaceUtilities;
        private readonly IDirectory _directory;

		#endregion

		#region Methods: Public

		/// <summary>
		/// Deletes resources file system representation.
		/// </summary>
		/// <param name="managerName">Manager name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="packageId">Package identifier.</param>
		public void DeleteResourcesFolderInFileSystem(string managerName, string schemaName, Guid packageId) {
			// Manager name and schema name pick the resource folder inside the package's folder.
			// The package id is resolved to a name first, because the path is built from names.
			var folderPath = FileDesignModePathBuilder.GetResourceDirectoryPath(
				_workspaceUtilities.GetPackageNameById(packageId), schemaName, managerName);
			// A missing folder is not an error. The delete is recursive, so everything under the
			// folder is removed.
			if (_directory.Exists(folderPath)) {
				_directory.Delete(folderPath, true);
			}
		}

		#endregion
	}
}
