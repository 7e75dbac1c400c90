namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Обработчик ресурсов с серверными модулями клиентских элементов на основе имени ресурса(картинки).
	/// </summary>
	internal class ClientUnitSchemaResourceHandlerByResourceName : WorkspaceLevelResource
	{
		#region Fields: Private

		/// <summary>
		/// Имя схемы, которой принадлежит ресурс.
		/// </summary>
		private readonly string _schemaName;

		/// <summary>
		/// Имя ресурса (картинки).
		/// </summary>
		private readonly string _imageName;

		#endregion

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="workspace">Рабочее пространство.</param>
		/// <param name="schemaName">Схема, которой принадлежит ресурс.</param>
		/// <param name="imageName">Имя ресурса (картинки).</param>
		public ClientUnitSchemaResourceHandlerByResourceName(SysWorkspace workspace, string schemaName, string imageName)
			: base(workspace) {
			_schemaName = schemaName;
			_imageName = imageName;
		}

		#region Methods: Public

		/// <summary>
		/// Загрузка ресурса.
		/// </summary>
		/// <returns>Массив байт загруженного ресурса.</returns>
		public override byte[] Fetch() {
			// Both names are required; without them nothing is looked up and the result is null.
			if (String.IsNullOrWhiteSpace(_schemaName) || String.IsNullOrWhiteSpace(_imageName)) {
				return null;
			}
			var schemaManger = Workspace.SchemaManagerProvider.GetManager<ClientUnitSchemaManager>();
			ClientUnitSchema schema = schemaManger.FindInstanceByName(_schemaName);
			// An unknown schema name gives null instead of an error.
			if (schema == null) {
				return null;
			}
			ImageListSchemaItem imageItem = schema.Images.FindByName(_imageName);
			// A missing item, a missing image or an image with no value all give null, so callers
			// must handle a null byte array.
			if (imageItem == null || imageItem.Image == null || imageItem.Image.Value == null) {
				return null;
			}
			// The MIME type is set from the same image whose bytes are returned, so it is set
			// before the bytes are produced and only when an image is found.
			ResourceType = imageItem.Image.Value.GetMimeType();
			return imageItem.Image.Value.ToByteArray();
		}

		/// <inheritdoc cref="ResourceHandler.GetResourceUniqueIdentity"/>
		public override string GetResourceUniqueIdentity() {
			// The "cus-" prefix and the dashes keep these identities apart from those built by the
			// other handlers from a schema name and an image name.
			return "cus-" + _schemaName + "-" + _imageName;
		}

		#endregion
	}
}
