namespace Norlelia.UI.WebControls.ResourceHandlers 
{
#region Using

using System;
using Norlelia.Core;
using Norlelia.Core.Configuration;

#endregion

#region Class: SchemaResourceHandlerBase

/// <summary>
/// Базовый процессор ресурсов схемы.
/// </summary>
internal abstract class SchemaResourceHandlerBase : WorkspaceLevelResource
{
	/// <summary>
	/// Managers are searched in this order; the first one that locates the schema wins.
	/// </summary>
	readonly Type[] _managerTypes = new[] { typeof(PageSchemaManager), typeof(ImageListSchemaManager), typeof(SourceCodeSchemaManager) };


	#region Constructors: Protected

	protected SchemaResourceHandlerBase(SysWorkspace workspace)
			: base(workspace) { }

	#endregion

	#region Methods: Protected

	/// <summary>
	/// Проверяет наличие всех необходимых данных для вычитки схемы.
	/// </summary>
	protected abstract bool IsEmpty();

	/// <summary>
	/// Возвращает заполненную схему.
	/// </summary>
	/// <param name="manager">Менеджер схем.</param>
	protected abstract Schema SchemaLocator(ISchemaManager manager);

	/// <summary>
	/// Возвращает данные ресурса.
	/// </summary>
	/// <param name="schema">Схема.</param>
	protected abstract Common.NorleliaImage ResourceLocator(Schema schema);

	#endregion

	#region Methods: Public

	public override byte[] Fetch() {
		if (IsEmpty()) {
			return null;
		}

		SchemaManagerProvider schemaManagerProvider = Workspace.SchemaManagerProvider;

		foreach (Type managerType in _managerTypes) {
			Schema schema = SchemaLocator(schemaManagerProvider.GetManager(managerType.Name));
			if (schema != null) {
				Common.NorleliaImage resource = ResourceLocator(schema);
				// The search stops at the first found schema, even if it has no resource.
				return resource != null ? resource.ToByteArray() : null;
			}
		}
		return null;
	}
	#endregion
}

#endregion
}
