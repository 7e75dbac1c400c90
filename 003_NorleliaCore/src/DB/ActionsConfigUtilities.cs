namespace Norlelia.Core.DB
{
	#region Class: ActionsConfigUtilities

	/// <summary>
	/// Набор методов расширения для проверки в составе свойства
	/// <see cref="ActionsConfig"/> для добавления действия.
	/// </summary>
	public static class ActionsConfigUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Проверяет наличие в составе <paramref name="source"/> 
		/// элементов из <paramref name="actionsConfig"/>.
		/// </summary>
		/// <see cref="ActionsConfig"/>
		/// <param name="source">Исходный перечень параметров миграции</param>
		/// <param name="actionsConfig">Требуемый перечень параметров</param>
		/// <returns>Результат проверки</returns>
		public static bool IsSetted(this ActionsConfig source, ActionsConfig actionsConfig) {
			// True only when every flag in actionsConfig is also set in source; passing no flags
			// (zero) always gives true.
			return (source & actionsConfig) == actionsConfig;
		}

		/// <summary>
		/// Добавляет флаги <paramref name="actionsConfig"/> 
		/// к <paramref name="source"/>.
		/// </summary>
		/// <see cref="ActionsConfig"/>
		/// <param name="source">Исходный перечень параметров миграции</param>
		/// <param name="actionsConfig">Добавляемые параметры</param>
		/// <returns>Обновленный перечень действий</returns>
		public static ActionsConfig Set(this ActionsConfig source, ActionsConfig actionsConfig) {
			// The enum is a value type, so source is a copy and the caller must use the returned
			// value.
			source |= actionsConfig;
			return source;
		}

		/// <summary>
		/// Удаляет флаги <paramref name="actionsConfig"/> 
		/// из <paramref name="source"/>.
		/// </summary>
		/// <see cref="ActionsConfig"/>
		/// <param name="source">Исходный перечень действий</param>
		/// <param name="actionsConfig">Удаляемые флаги</param>
		/// <returns>Обновленный перечень действий перечень действий</returns>

		public static ActionsConfig Clear(this ActionsConfig source, ActionsConfig actionsConfig)
		{
			// Example: source A|B cleared of B gives A; clearing flags that were not set leaves
			// source unchanged.
			source &= ~actionsConfig;
			return source;
		}
		#endregion

	}

	#endregion
}
