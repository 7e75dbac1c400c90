namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Обработчик ресурсов на основе UID схемы и имени изображения.
	/// </summary>
	internal class SchemaResourceBySchemaUIdWithResourceName : SchemaResourceHandlerByResourceName
	{
		#region Fields: Private

		/// <summary>
		/// UID схемы.
		/// </summary>
		private Guid _schemaUId;

		#endregion

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="workspace">Рабочее пространство.</param>
		/// <param name="schemaUId">UId владельца ресурса(схемы).</param>
		/// <param name="resourceName">Имя ресурса.</param>
		public SchemaResourceBySchemaUIdWithResourceName(Core.Configuration.SysWorkspace workspace, Guid schemaUId, string resourceName)
			: base(workspace, resourceName) {
			_schemaUId = schemaUId;
		}

		#region Methods: Protected

		/// <summary>
		/// Возвращает true в том случае, если дескриптор некорректен.
		/// </summary>
		/// <returns>Возвращает true в том случае, если дескриптор некорректен.</returns>
		protected override bool IsEmpty() {
			// The handler counts as empty when the schema UId is the empty Guid or the image name
			// is null, empty or only white space.
			return GuidUtilities.IsEmpty(_schemaUId) || String.IsNullOrWhiteSpace(ResourceName);
		}

		#endregion

		/// <summary>
		/// <see cref="SchemaResourceHandlerBase.SchemaLocator"/>
		/// </summary>
		protected override Core.Schema SchemaLocator(Core.ISchemaManager manager) {
			// The cast throws if the manager returns something that is not a Schema; a null result
			// passes through as null.
			return (Core.Schema)manager.FindInstanceByUId(_schemaUId);
		}

		/// <inheritdoc cref="ResourceHandler.GetResourceUniqueIdentity"/>
		public override string GetResourceUniqueIdentity() {
			// The identity joins the Guid text and the image name with no separator, so it is
			// stable for the same pair and changes whenever either part changes.
			return _schemaUId + ResourceName;
		}

    }
}
