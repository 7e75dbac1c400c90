namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Ответ на запуск бизнес-процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public class RunProcessResponse : BaseResponse
	{
		/// <summary>
		/// Уникальный идентификатор запущенного бизнес-процесса.
		/// </summary>
		[DataMember(Name = "processId")]
		public Guid ProcessId { get; set; }

		/// <summary>
		/// Статус бизнес-процесса.
		/// </summary>
		[DataMember(Name = "processStatus")]
		public int ProcessStatus { get; set; }
	}
}
