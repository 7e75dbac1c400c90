namespace Norlelia.Core
{
	using System;

	/// <summary>
	/// Интерфейс генератора уникальных имен схем.
	/// </summary>
	internal interface ISchemaUniqueNameGenerator
	{
		/// <summary>
		/// Создать уникальное название для схемы.
		/// </summary>
		/// <param name="prefix">Префикс.</param>
		/// <param name="managerName">Имя менеджера схемы.</param>
		/// <param name="workspaceId">Идентификатор условия среды.</param>
		string CreateCaption(string prefix, string managerName, Guid workspaceId);

		/// <summary>
		/// Создать уникальное имя для схемы.
		/// </summary>
		/// <param name="prefix">Префикс.</param>
		/// <param name="managerName">Имя менеджера схемы.</param>
		/// <param name="workspaceId">Идентификатор условия среды.</param>
		string CreateName(string prefix, string managerName, Guid workspaceId);
	}
}
