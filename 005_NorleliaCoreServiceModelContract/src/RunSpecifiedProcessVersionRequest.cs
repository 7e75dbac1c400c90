namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Запрос на запуск определенной версии бизнес-процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public class RunSpecifiedProcessVersionRequest : BaseRunProcessRequest
	{
		/// <summary>
		/// Уникальный идентификатор схемы бизнес-процесса.
		/// </summary>
		[DataMember(Name = "schemaUId")]
		public Guid SchemaUId { get; set; }
	}
}
