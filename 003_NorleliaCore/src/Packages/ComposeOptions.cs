namespace Norlelia.Core.Packages {
	using System.Collections.Generic;

	/// <summary>
	/// Represents compose options.
	/// </summary>
	internal class ComposeOptions {

		/// <summary>
		/// First load before compose.
		/// </summary>
		public bool LoadBeforeCompose {
			get;
			set;
		}

		/// <summary>
		/// Defaults to true, unlike the other flags, which default to false.
		/// </summary>
		private bool _markMissingPackagesAsDeleted = true;

		/// <summary>
		/// Mark missing packages as ready to delete.
		/// </summary>
		public bool MarkMissingPackagesAsDeleted {
			get => _markMissingPackagesAsDeleted;
			set => _markMissingPackagesAsDeleted = value;
		}

		/// <summary>
		/// Overwrite changes in target storage.
		/// </summary>
		public bool OverwriteTargetStorageChanges {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a collection of schemas metadata manager names which should be skipped in the build process.
		/// </summary>
		public IEnumerable<string> SkippedSchemaManagerNames {
			// Left null unless set; readers must handle a null collection.
			get;
			set;
		}
	}
}
