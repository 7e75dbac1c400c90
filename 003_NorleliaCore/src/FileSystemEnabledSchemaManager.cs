namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;

	#region Class: FileSystemEnabledSchemaManager

	/// <summary>
	/// Manager of schemas whose content (source code, scripts, styles) is kept apart from their metadata: in the
	/// database, and also in files when file design mode is on.
	/// </summary>
	/// <typeparam name="TSchema">Schema type.</typeparam>
	public abstract class FileSystemEnabledSchemaManager<TSchema> : SchemaManager<TSchema>
		where TSchema : Schema, ISchemaManagerSchema<TSchema>
	{

		#region Fields: Private

		private IDesignModeFactory _designModeFactory;

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Factory of the readers and savers of the schema content; the application's one unless set.
		/// </summary>
		internal IDesignModeFactory DesignModeFactory {
			get {
				return _designModeFactory ?? (_designModeFactory = AppConnection.DesignModeFactory);
			}
			set {
				_designModeFactory = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Saves the content of the schema of the item apart from its metadata.
		/// </summary>
		/// <param name="item">Saved schema item.</param>
		protected abstract void SaveSchemaContent(ISchemaManagerItem<TSchema> item);

		/// <summary>
		/// Runs the action with the saver of the schema content.
		/// </summary>
		/// <param name="packageUId">Package of the saved schema.</param>
		/// <param name="action">Action that saves the content.</param>
		protected void GetSchemaContentSaver(Guid packageUId, Action<ISchemaContentSaver> action) {
			ValidateUtilities.CheckArgumentNull(action, "action");
			ISchemaContentSaver saver = DesignModeFactory.GetSchemaContentSaver();
			action(saver);
		}

		/// <summary>
		/// Saves the schema, then its content (the content is stored against the saved schema row).
		/// </summary>
		protected override bool InternalSaveSchema(ISchemaManagerItem<TSchema> designItem, Guid packageUId,
				bool removeDesignItem, UserConnection userConnection, bool generateBundles,
				bool validateNamePrefixes = true, bool lockSchemaInSourceControlStorage = false) {
			bool result = base.InternalSaveSchema(designItem, packageUId, removeDesignItem, userConnection,
				generateBundles, validateNamePrefixes, lockSchemaInSourceControlStorage);
			if (result) {
				SaveSchemaContent(designItem);
			}
			return result;
		}

		#endregion

	}

	#endregion

}
