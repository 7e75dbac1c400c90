namespace Norlelia.Nui.ServiceModel.WebService
{

	using System.ServiceModel;
	using Norlelia.Core;
	using Norlelia.Nui.ServiceModel.DataContract;

	/// <summary>
	/// Internal contract; SaveSchema and GetUserDefinedCode are both WCF operations, so their
	/// parameter and return types must be serializable by the data contract serializer, including
	/// whatever is passed as ISchemaManagerItem.
	/// </summary>
	[ServiceContract]
	internal interface IEmbeddedProcessSchemaDesigner
	{

		#region Methods: Public

		/// <summary>
		/// Сохраняет схему встроенного процесса.
		/// </summary>
		/// <param name="schema">Встроенный процесс.</param>
		/// <returns>Результат сериализации схемы <see cref="EmbeddedProcessSchemaResponse"/>.</returns>
		[OperationContract]
		EmbeddedProcessSchemaResponse SaveSchema(ContractEmbeddedProcessSchema schema);

		/// <summary>
		/// Получает код из связанной со схемой сущности <see cref="ISchemaManagerItem"/>.
		/// </summary>
		/// <param name="item">Сущность схемы.</param>
		/// <returns>Пользовательский код.</returns>
		[OperationContract]
		string GetUserDefinedCode(ISchemaManagerItem item);

		#endregion
	}
}
