namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Контракт получения информации о версиях схемы.
	/// </summary>
	[Serializable]
	[DataContractAttribute]
	[CLSCompliant(true)]
	public class SchemaVersionInfoResponse : BaseResponse
	{
		/// <summary>
		/// Максимальный номер версии в пакете.
		/// </summary>
		[DataMember(Name = "maxVersionInPackage")]
		public int MaxVersionInPackage { get; set; }

		/// <summary>
		/// Имя родительской схемы.
		/// </summary>
		[DataMember(Name = "parentSchemaName")]
		public string ParentSchemaName { get; set; }

	}
}
