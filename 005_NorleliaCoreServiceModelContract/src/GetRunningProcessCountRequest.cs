namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Класс запроса, получения кол-ва запущенных процессов
	/// </summary>
	[Serializable]
	[DataContract]
	public class GetRunningProcessCountRequest
	{
		/// <summary>
		/// Уникальный идентификатор схемы бизнес-процесса.
		/// </summary>
		[DataMember(Name = "schemaId")]
		public Guid SchemaId { get; set; }
	}
}
