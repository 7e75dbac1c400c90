/*
 * Serves an image stored in a design-time schema as raw bytes, for a page schema, an image list
 * schema or a process user task schema, chosen from the schema manager named by the request. The
 * constructor records the schema and the resource both by name and by UId, and builds a cache
 * identity from them. Fetch resolves the manager through the user connection and loads the schema.
 * It then finds the resource by UId in image lists, or by name among the schema's collected
 * localizable values. Bytes are returned only when the match is a LocalizableImage that has a
 * value.
 */
namespace Norlelia.UI.WebControls.ResourceHandlers
{
	using System;
	using Common;
	using Core;
	using Core.Entities;
	using Core.Process;
	using UI.WebControls.Controls;

	#region Class: DesignTimeSchemaResource

	internal class DesignTimeSchemaResource : UserLevelResource
	{
		#region Fields: Private

		private readonly string _resourceSchemaManagerName;
		private readonly string _resourceSchemaName;
		private Guid _resourceSchemaUId;
		private readonly string _resourceName;
		private Guid _resourceUId;
		private readonly string _resourceUniqueIdentity;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes new instance of the <see cref="DesignTimeSchemaResource"/> class.
		/// </summary>
		/// <param name="userConnection">The user connection.</param>
		/// <param name="resourceSchemaManagerName">Name of schema manager, whose shema contains requested resource.</param>
		/// <param name="resourceSchemaName">Name of the schema that contains the requested resource.</param>
		/// <param name="resourceSchemaUId">Unique schema identifier that contains the requested resource.</param>
		/// <param name="resourceName">Name of the requested resource.</param>
		/// <param name="resourceUId">Unique resource identifier.</param>
		public DesignTimeSchemaResource(UserConnection userConnection, string resourceSchemaManagerName, string resourceSchemaName, Guid resourceSchemaUId,
				string resourceName, Guid resourceUId)
			: base(userConnection) {
			_resourceSchemaManagerName = resourceSchemaManagerName;
			_resourceSchemaName = resourceSchemaName;
			_resourceSchemaUId = resourceSchemaUId;
			_resourceName = resourceName;
			_resourceUId = resourceUId;
			// In each part the name is used when present and the UId otherwise; for manager "M", a
			// null schema name with UId G and resource name "img", the identity is "M" +
			// G.ToString() + "img".
			_resourceUniqueIdentity = resourceSchemaManagerName + (resourceSchemaName ?? resourceSchemaUId.ToString()) +
			                          (resourceName ?? resourceUId.ToString());
		}
		#endregion

		#region Methods: Public

			/// <summary>
			/// Returns resource data.
			/// </summary>
			/// <returns>Resource data.</returns>
			public override byte[] Fetch() {
			// With neither a resource name nor a resource UId there is nothing to match, so no
			// data is returned.
			if (string.IsNullOrEmpty(_resourceName) && GuidUtilities.IsEmpty(_resourceUId)) {
				return null;
			}
			ISchemaManager schemaManager = UserConnection.GetSchemaManager(_resourceSchemaManagerName);
			var items = new LocalizableValueCollection();
			LocalizableValue result = null;
			// The page branch is chosen by comparing the manager's Name with the PageSchemaManager
			// type name, not by a type test; the cast on the next line depends on that match.
			if (schemaManager.Name == typeof(PageSchemaManager).Name) {
				var pageSchemaManager = (PageSchemaManager)schemaManager;
				// A design instance for the schema UId is preferred; when none is found, the
				// schema is loaded by name if the UId is empty and by UId otherwise.
				PageSchema pageSchema = pageSchemaManager.FindDesignInstance(UserConnection, _resourceSchemaUId)
					?? (GuidUtilities.IsEmpty(_resourceSchemaUId) ?
						pageSchemaManager.GetInstanceByName(_resourceSchemaName) : pageSchemaManager.GetInstanceByUId(_resourceSchemaUId));
				// A resource UId makes the code search the ImageList controls on the page,
				// stopping at the first item with that UId; without a UId, the page's localizable
				// values are collected into items for the name lookup further down.
				if (!GuidUtilities.IsEmpty(_resourceUId)) {
					foreach (object control in pageSchema.Controls) {
						var imageList = control as ImageList;
						if (imageList != null) {
							ImageListItem image = imageList.Items.FindByUId(_resourceUId);
							if (image != null) {
								result = image.Image;
								break;
							}
						}
					}
				} else {
					// Localizable values are initialized before they are copied into items.
					pageSchema.InitializeLocalizableValues();
					pageSchema.GetLocalizableValues(items);
				}
			} else {
				// Other managers are tried by type; an image list schema is always taken as the
				// design instance for the schema UId, with no fallback by name.
				var imageListSchemaManager = schemaManager as ImageListSchemaManager;
				if (imageListSchemaManager != null) {
					ImageListSchema imageListSchema = imageListSchemaManager.GetDesignInstance(UserConnection, _resourceSchemaUId);
					if (!GuidUtilities.IsEmpty(_resourceUId)) {
						ImageListSchemaItem image = imageListSchema.Items.FindByUId(_resourceUId);
						if (image != null) {
							result = image.Image;
						}
					} else {
						imageListSchema.InitializeLocalizableValues();
						imageListSchema.GetLocalizableValues(items);
					}
				} else {
					// For a process user task schema, localizable values are collected even when a
					// resource UId was given, so here only the resource name can select a value.
					var processUserTaskSchemaManager = schemaManager as ProcessUserTaskSchemaManager;
					if (processUserTaskSchemaManager != null) {
						ProcessUserTaskSchema processUserTaskSchema =
							processUserTaskSchemaManager.FindDesignInstance(UserConnection, _resourceSchemaUId) ??
								(GuidUtilities.IsEmpty(_resourceSchemaUId) ?
										processUserTaskSchemaManager.GetInstanceByName(_resourceSchemaName)
										: processUserTaskSchemaManager.GetInstanceByUId(_resourceSchemaUId));
						processUserTaskSchema.InitializeLocalizableValues();
						processUserTaskSchema.GetLocalizableValues(items);
					}
				}
			}
			// The name lookup runs only when no image was found by UId and some values were
			// collected, so a UId match takes precedence.
			if (result == null && items.Count > 0 && !string.IsNullOrEmpty(_resourceName)) {
				result = items.FindByItemName(_resourceName);
			}
			// A match that is not a LocalizableImage, such as a localizable string, or an image
			// with no value, gives null.
			var localizableImage = result as LocalizableImage;
			if (localizableImage != null && localizableImage.HasValue) {
				return localizableImage.Value.ToByteArray();
			}
			return null;
			}

		/// <summary>
		/// Returns resource unique identity.
		/// </summary>
		/// <returns>Resource unique identity.</returns>
		public override string GetResourceUniqueIdentity() {
			return _resourceUniqueIdentity;
		}

			#endregion
		}

	#endregion
}
