namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Результат получения информации о наличии схемы с наиболее свежей версией в хранилище.
	/// </summary>
	[Serializable]
	[DataContract]
	[CLSCompliant(true)]
	public class ActualVersionSchemaInfoResponse : BaseResponse
	{
		/// <summary>
		/// UId схемы из базы данных с большей версией для переданной схемы.
		/// </summary>
		[DataMember(Name = "actualVersionSchemaUId")]
		public Guid ActualVersionSchemaUId { get; set; }
	}
}
