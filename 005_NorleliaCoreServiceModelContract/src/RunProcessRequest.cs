namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Запрос необходимой версии бизнес-процесса.
	/// </summary>
	[Serializable]
	[DataContract]
	public class RunProcessRequest : BaseRunProcessRequest
	{
		/// <summary>
		/// Уникальный идентификатор схемы бизнес-процесса.
		/// </summary>
		[DataMember(Name = "schemaUId")]
		public Guid? SchemaUId { get; set; }

		/// <summary>
		/// Имя схемы бизнес-процесса.
		/// </summary>
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }
	}
}
