namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using Norlelia.Core;

	#endregion

	/// <summary>
	/// Реализация провайдера исключаемых uId объектов для менеджера схем клиентских модулей.
	/// </summary>
	public class ClientUnitSchemaProvider : DesignModeSchemaManagerExceptedUIdValuesProvider
	{
		#region Properties: Public

		/// <summary>
		/// Метод данных.
		/// </summary>
		public override string DataGetMethod {
			// This is the name of the data method the designer calls for the excluded values;
			// changing it breaks that call unless the method is renamed to match.
			get {
				return "GetClientUnitSchemaManagerExceptedDataProviderValues";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Возвращает менеджер для получения исключаемых uId объектов.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		/// <param name="sourceObject">Объект, по значениям списка которого выполняется получение данных конструктором
		/// объекта-источника данных.</param>
		/// <returns>Менеджер для получения исключаемых uId объектов.</returns>
		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			// Returns the same manager as ClientUnitSchemaManagerExceptedUIdValuesProvider;
			// sourceObject is not used.
			return userConnection.GetSchemaManager("ClientUnitSchemaManager");
		}

		#endregion
	
	}
}
