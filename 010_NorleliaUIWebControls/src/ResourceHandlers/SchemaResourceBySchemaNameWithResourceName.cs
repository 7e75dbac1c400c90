namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Обработчик ресурсов на основе имени схемы и имени изображения.
	/// </summary>
	internal class SchemaResourceBySchemaNameWithResourceName : SchemaResourceHandlerByResourceName
	{
		#region Fields: Private

		/// <summary>
		/// Имя схемы, которой принадлежит ресурс.
		/// </summary>
		private readonly string _resourceSchemaName;

		#endregion

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="workspace">Рабочее пространство.</param>
		/// <param name="resourceSchemaName">Имя владельца ресурса (схемы).</param>
		/// <param name="resourceName">Имя ресурса.</param>
		public SchemaResourceBySchemaNameWithResourceName(SysWorkspace workspace, string resourceSchemaName, string resourceName)
			: base(workspace, resourceName) {
			_resourceSchemaName = resourceSchemaName;
		}

		#region Methods: Protected

		/// <summary>
		/// Возвращает true в том случае, если дескриптор некорректен.
		/// </summary>
		/// <returns>Возвращает true в том случае, если дескриптор некорректен.</returns>
		protected override bool IsEmpty() {
			// Both the schema name and the image name must be present; white space alone counts as
			// missing.
			return String.IsNullOrWhiteSpace(_resourceSchemaName) || String.IsNullOrWhiteSpace(ResourceName);
		}

		/// <summary>
		/// <see cref="SchemaResourceHandlerBase.SchemaLocator"/>
		/// </summary>
		protected override Schema SchemaLocator(ISchemaManager manager) {
			// The cast throws for a non-Schema instance, while a null lookup result is returned as
			// null.
			return (Schema)manager.FindInstanceByName(_resourceSchemaName);
		}

		#endregion

		/// <inheritdoc cref="ResourceHandler.GetResourceUniqueIdentity"/>
		public override string GetResourceUniqueIdentity() {
			// No separator sits between the two names, so different splits of the same text give
			// the same identity, for example "AB" + "C" and "A" + "BC" both give "ABC".
			return _resourceSchemaName + ResourceName;
		}

	}
}
