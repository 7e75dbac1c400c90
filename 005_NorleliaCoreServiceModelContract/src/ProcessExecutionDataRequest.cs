namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Запрос данных состояния пакета элементов выполняемого процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProcessExecutionDataRequest
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса ProcessExecutionDataRequest.
		/// </summary>
		public ProcessExecutionDataRequest()
		{
			// Starts empty so callers can add IDs directly. The serializer skips this constructor,
			// so an absent member arrives as null.
			ElementUIds = new List<string>();
		}

		/// <summary>
		/// Уникальные идентификаторы элементов схемы бизнес-процесса.
		/// </summary>
		[DataMember(Name = "elementUIds")]
		public List<string> ElementUIds { get; set; }
	}
}
