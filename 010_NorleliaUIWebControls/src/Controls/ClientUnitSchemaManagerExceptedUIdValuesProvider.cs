namespace Norlelia.UI.WebControls.Controls
{

	#region Using Directives

	using Norlelia.Core;

	#endregion

	/// <summary>
	/// Реализация провайдера исключаемых uId объектов для менеджера схем клиентских модулей.
	/// </summary>
	public class ClientUnitSchemaManagerExceptedUIdValuesProvider: DesignModeSchemaManagerExceptedUIdValuesProvider
	{
	
		#region Methods: Protected

		/// <summary>
		/// Возвращает менеджер для получения исключаемых uId объектов.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		/// <param name="sourceObject">Объект, по значениям списка которого выполняется получение данных конструктором
		/// объекта-источника данных.</param>
		/// <returns>Менеджер для получения исключаемых uId объектов.</returns>
		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			// The manager is always the client unit schema manager, whatever sourceObject is.
			return userConnection.GetSchemaManager("ClientUnitSchemaManager");
		}

		#endregion
	
	}
}
