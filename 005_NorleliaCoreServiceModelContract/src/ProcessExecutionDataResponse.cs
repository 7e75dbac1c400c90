namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Данные о текущем состоянии выполнения элементов схемы бизнес-процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProcessExecutionDataResponse : BaseResponse
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса ProcessExecutionDataResponse.
		/// </summary>
		public ProcessExecutionDataResponse()
		{
			// Starts with an empty batch so a response with no elements serializes as an empty
			// list, not null.
			Batch = new List<ProcessElementExecutionDataResponse>();
		}

		/// <summary>
		/// Список данных о состоянии текущего выполнения процесса
		/// </summary>
		[DataMember(Name = "batch")]
		public List<ProcessElementExecutionDataResponse> Batch { get; set; }
	}
}
