namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	#region Enum: QueryOperationType

	/// <summary>
	/// Explicit values keep the wire numbers fixed; Batch is 4, so new kinds should be added after
	/// it to leave existing numbers unchanged.
	/// </summary>
	[DataContract]
	public enum QueryOperationType
	{
		// Выборка данных из одной или нескольких таблиц и представлений базы данных.
		[EnumMember]
		Select = 0,
		// Вставка новой записи в таблицу базы данных или представление.
		[EnumMember]
		Insert = 1,
		// Обновление существующей записи в таблице базы данных или представлении.
		[EnumMember]
		Update = 2,
		// Удаление записи из таблицы базы данных или представления.
		[EnumMember]
		Delete = 3,
		// Пакетное исполнение запросов к базе данных
		[EnumMember]
		Batch = 4
	}

	#endregion

}
