namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System.Drawing;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Обработчик ресурсов на основе имени ресурса.
	/// </summary>
	internal abstract class SchemaResourceHandlerByResourceName : SchemaResourceHandlerBase
	{
		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="workspace">Рабочее пространство.</param>
		/// <param name="resourceName">Имя ресурса.</param>
		protected SchemaResourceHandlerByResourceName(SysWorkspace workspace, string resourceName)
			: base(workspace) {
			ResourceName = resourceName;
		}

		#region Properties: Protected

		/// <summary>
		/// Имя ресурса.
		/// </summary>
		protected string ResourceName { get; private set; }

		#endregion

		#region Methods: Protected

		/// <inheritdoc cref="SchemaResourceHandlerBase"/>
		protected override NorleliaImage ResourceLocator(Schema schema) {
			// The image is read from the resource manager named by the schema, in the current
			// culture with fallback to other cultures.
			var resourceManagerName = schema.GetResourceManagerName();
			var manager = Workspace.ResourceStorage.GetManager(resourceManagerName);
			object resourceValue = manager.GetObjectWithCultureFallback(ResourceName, GeneralResourceStorage.CurrentCulture);
			// A plain System.Drawing image is converted to the platform image type; any other
			// value is returned only if it already is that type, otherwise null.
			if (resourceValue is Image) {
				return (NorleliaImage)(Image)resourceValue;
			}
			return resourceValue as NorleliaImage;
		}

		#endregion

	}
}
