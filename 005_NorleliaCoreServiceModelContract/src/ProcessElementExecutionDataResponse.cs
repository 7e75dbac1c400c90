namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Данные о текущем состоянии выполнения элемента схемы бизнес-процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProcessElementExecutionDataResponse : BaseResponse
	{
		/// <summary>
		/// Уникальный идентификатор элемента схемы процесса.
		/// </summary>
		[DataMember(Name = "elementUId")]
		public string ElementUId { get; set; }

		/// <summary>
		/// Сообщение, комментарий о текущем состоянии данных.
		/// </summary>
		[DataMember(Name = "message")]
		public string Message { get; set; }

		/// <summary>
		/// Название менеджера процессов.
		/// </summary>
		[DataMember(Name = "managerName")]
		public string ManagerName { get; set; }

	}
}
