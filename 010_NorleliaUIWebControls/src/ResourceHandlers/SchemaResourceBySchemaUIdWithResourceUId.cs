namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.UI.WebControls.Controls;
	using Norlelia.Common;

	/// <summary>
	/// Обработчик ресурсов на основе UID схемы и UID изображения.
	/// </summary>
	internal class SchemaResourceBySchemaUIdWithResourceUId : SchemaResourceHandlerByResourceUId
	{
		#region Fields: Private

		/// <summary>
		/// UID схемы.
		/// </summary>
		private Guid _schemaUId;

		/// <summary>
		/// UID ресурса (картинки).
		/// </summary>
		private readonly Guid _resourceUId;

		#endregion

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="workspace">Рабочее пространство.</param>
		/// <param name="schemaUId">UId владельца ресурса (схемы).</param>
		/// <param name="resourceUId">UId ресурса (картинки).</param>
		public SchemaResourceBySchemaUIdWithResourceUId(SysWorkspace workspace, Guid schemaUId, Guid resourceUId)
			: base(workspace) {
			_schemaUId = schemaUId;
			_resourceUId = resourceUId;
		}

		#region Methods: Protected

		/// <summary>
		/// Возвращает true в том случае, если дескриптор некорректен.
		/// </summary>
		/// <returns>Возвращает true в том случае, если дескриптор некорректен.</returns>
		protected override bool IsEmpty() {
			// Either UId being the empty Guid makes the handler empty.
			return GuidUtilities.IsEmpty(_schemaUId) || GuidUtilities.IsEmpty(_resourceUId);
		}

		/// <summary>
		/// <see cref="SchemaResourceHandlerByResourceUId.SchemaLocator"/>
		/// </summary>
		protected override Schema SchemaLocator(ISchemaManager manager) {
			// The cast throws for a non-Schema instance; a null lookup result passes through.
			return (Schema)manager.FindInstanceByUId(_schemaUId);
		}

		/// <summary>
		/// <see cref="SchemaResourceHandlerByResourceUId.ImageLocator"/>
		/// </summary>
		protected override ImageListItem ImageLocator(ImageListItemCollection collection) {
			// Both overloads match on the same resource UId, one for control image lists and one
			// for schema image lists.
			return collection.FindByUId(_resourceUId);
		}

		/// <summary>
		/// <see cref="SchemaResourceHandlerByResourceUId.ImageLocator"/>
		/// </summary>
		protected override ImageListSchemaItem ImageLocator(ImageListSchemaItemCollection collection) {
			return collection.FindByUId(_resourceUId);
		}
		#endregion

		/// <inheritdoc cref="ResourceHandler.GetResourceUniqueIdentity"/>
		public override string GetResourceUniqueIdentity() {
			// The Guid strings are joined with no separator; each Guid string has a fixed length,
			// so the pair can still be split unambiguously.
			return _schemaUId + _resourceUId.ToString();
		}

	}
}
