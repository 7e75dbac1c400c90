namespace Norlelia.Core.Packages
{
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;

	/// <summary>
	/// Provides utilities methods to work with packages data.
	/// </summary>
	public static class SourceControlUtilities
	{

		#region Methods: Private

		/// <summary>
		/// Conflict paths are only collected when file design mode is enabled; otherwise conflicts
		/// raised by the client are not recorded.
		/// </summary>
		private static ISourceControlManager CreateSourceControlManagerInternal(UserConnection userConnection) {
			AppConnection appConnection = userConnection.AppConnection;
			var sourceControlClient = new SvnSourceControlClient(CreateSourceControlAuthManager(userConnection),
				userConnection.Workspace.Number, userConnection.Workspace.Name, new SecurityUtilities(appConnection));
			var sourceControlManager = new SourceControlManager(sourceControlClient);
			if (appConnection.GetIsFileDesignModeEnabled()) {
				sourceControlClient.Conflict += (sender, conflictPath) => {
					sourceControlManager.ConflictPaths.Add(conflictPath);
				};
			}
			return sourceControlManager;
		}

		internal static ISourceControlAuthManager CreateSourceControlAuthManager(UserConnection userConnection) {
			return new SvnAuthManager(userConnection);
		}

		/// <summary>
		/// Matching is on the exact extension string and is case-sensitive, so ".SQL" falls back to
		/// the binary type.
		/// </summary>
		internal static string GetFileMimeType(string changedFilePath) {
			string fileExt = Path.GetExtension(changedFilePath);
			switch (fileExt) {
				case ".sql":
				case ".cs":
				case ".js":
				case ".less":
				case ".json":
					return "text/plain";
				case ".xml":
					return "text/xml";
				default:
					return "application/octet-stream";
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a <see cref="ISourceControlManager">source control manager</see>.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public static ISourceControlManager CreateSourceControlManager(UserConnection userConnection) {
			return CreateSourceControlManagerInternal(userConnection);
		}

		/// <summary>
		/// Creates a <see cref="ILockerManager">lock manager</see>.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public static ILockerManager CreateLockerManager(UserConnection userConnection) {
			string workspacePackageCopyPath = userConnection.Workspace.PackageCopyPath;
			// The lock manager gets its own new source-control manager rather than sharing one
			// with the caller.
			var lockerManager = new LockerManager(CreateSourceControlManager(userConnection),
				workspacePackageCopyPath);
			return lockerManager;
		}

		/// <summary>
		/// Creates instance of <see cref="DescriptorDateTimeComparer"/>.
		/// </summary>
		/// <returns>Instance of <see cref="DescriptorDateTimeComparer"/>.</returns>
		[System.Obsolete("7.8.0 | Use CreateDescriptorComparer(AppConnection appConnection)")]
		public static IDescriptorComparer CreateDescriptorComparer() {
			return new DescriptorDateTimeComparer();
		}

		/// <summary>
		/// Creates instance of <see cref="DescriptorChecksumComparer"/>.
		/// </summary>
		/// <param name="appConnection">Environment connection.</param>
		/// <returns>Instance of <see cref="DescriptorChecksumComparer"/> if
		/// <see cref="AppConnection.UseSchemaChecksum"/> is true,
		/// otherwise instance of <see cref="DescriptorDateTimeComparer"/>.</returns>
		public static IDescriptorComparer CreateDescriptorComparer(AppConnection appConnection) {
			// Checksum comparison is used only when the connection enables schema checksums;
			// otherwise comparison is by date and time.
			if (appConnection.UseSchemaChecksum) {
				return new DescriptorChecksumComparer();
			}
			return new DescriptorDateTimeComparer();
		}

		#endregion

	}
}
