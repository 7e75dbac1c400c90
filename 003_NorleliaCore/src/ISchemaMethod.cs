namespace Norlelia.Core
{
	using System;

	/// <summary>
	/// Схема метода.
	/// </summary>
	public interface ISchemaMethod
	{
		/// <summary>
		/// Тело метода.
		/// </summary>
		string Body
		{
			get; set;
		}

		/// <summary>
		/// Управляет использованием новой версии движка.
		/// </summary>
		bool UseFlowEngineScriptVersion
		{
			// Selects which engine version runs the method's Body.
			get; set;
		}

		/// <summary>
		/// Имя метода.
		/// </summary>
		string Name
		{
			get; set;
		}

		/// <summary>
		/// Уникальный идентификатор метода.
		/// </summary>
		Guid UId
		{
			get; set;
		}
	}
}
