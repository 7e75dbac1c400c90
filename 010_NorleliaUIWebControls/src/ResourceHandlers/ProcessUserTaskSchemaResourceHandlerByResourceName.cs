/*
 * Reads a named localizable property of a process user task schema, which is found in the
 * workspace by schema name. The value is returned as bytes: UTF-8 text for a LocalizableString and
 * raw image bytes otherwise. A blank name, a missing schema or an empty value gives null.
 */
namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System.Text;
	using Core;
	using Core.Configuration;
	using Core.Process;
	using Common;

	/// <summary>
	/// Resource handler for <see cref="Core.Process.ProcessUserTask" /> by resource name.
	/// </summary>
	internal class ProcessUserTaskSchemaResourceHandlerByResourceName : WorkspaceLevelResource
	{
		public ProcessUserTaskSchemaResourceHandlerByResourceName(SysWorkspace workspace, string schemaName, string imageName)
			: base(workspace) {
			_schemaName = schemaName;
			_imageName = imageName;
		}

		#region Fields: Private

		private readonly string _schemaName;
		private readonly string _imageName;
		
		#endregion

		#region Methods: Public

			/// <summary>
			/// Fetches the resources data.
			/// </summary>
			/// <returns>Resources data.</returns>
			public override byte[] Fetch() {
				// Both names are required; a blank one returns null before any schema lookup.
				if (string.IsNullOrWhiteSpace(_schemaName) || string.IsNullOrWhiteSpace(_imageName)) {
					return null;
				}
				ProcessUserTaskSchemaManager schemaManager =
					Workspace.SchemaManagerProvider.GetManager<ProcessUserTaskSchemaManager>();
				ProcessUserTaskSchema schema = schemaManager.FindInstanceByName(_schemaName);
				if (schema == null) {
					return null;
				}
				// The image name is cut with LeftOfRightmostOf at its last dot, and the result is
				// the property name read from the schema by reflection.
				string imageName = StringUtilities.LeftOfRightmostOf(_imageName, ".");
				object imageProperty = ReflectionUtilities.GetPropertyValue(schema, imageName);
				// The check is for this exact type; any other property value is cast to
				// LocalizableImage below.
				if (imageProperty.GetType() == typeof(LocalizableString)) {
					var text = (LocalizableString)imageProperty;
					if (string.IsNullOrEmpty(text.Value) || !text.HasValue) {
						return null;
					}
					return Encoding.UTF8.GetBytes((string)text);
				}
				var image = (LocalizableImage)imageProperty;
				if (image.Value == null || !image.HasValue) {
					return null;
				}
				return image.Value.ToByteArray();
			}

		/// <summary>
		/// Returns resource unique identity.
		/// </summary>
		/// <returns>Resource unique identity.</returns>
		public override string GetResourceUniqueIdentity() {
			return _schemaName + "-" + _imageName;
		}

		#endregion
	}
}
